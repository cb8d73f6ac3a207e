/*
 * Serves the admin screens for activities, their sessions and the registrations under each
 * session, returning views for pages and JSON for Kendo grids and AJAX posts. Each action builds
 * filters or entities and hands the storage work to the four service objects held in fields. For
 * registration-type activities, images get GUID file names, are written to ~/Content/FileUploads
 * and then sent through FTPHelper. Each session of such an activity stores a ready-made
 * confirmation mail that embeds the email image URL, and editing that image or a session rebuilds
 * this text. Registration lists are joined in memory with member records before they are shown in
 * a grid, exported to Excel, mailed, or counted for the identity and information-source reports.
 */
using ActivityManage.Helper;
using ActivityManage.Helper.FTPHelper;
using ActivityModel.Activity;
using ActivityModel.Base;
using ActivityModel.Enum;
using ActivityModel.Member;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace ActivityManage.Controllers
{
    /// <summary>
    /// Every action requires an authenticated user. The delete and move-registration posts also
    /// require an anti-forgery token.
    /// </summary>
    [Authorize]
    public class ActivityManagementController : Controller
    {
        /// <summary>
        /// The services are created along with the controller. Under MVC's usual
        /// one-controller-per-request handling, each request gets its own instances, so no action
        /// shares state with another through these fields.
        /// </summary>
        ActivityService.ActivityService activityService = new ActivityService.ActivityService();
        ActivityService.SessionService sessionService = new ActivityService.SessionService();
        ActivityService.RegisterService registerService = new ActivityService.RegisterService();
        ActivityService.MemberService memberService = new ActivityService.MemberService();
        #region 活動管理
        public ActionResult Index()
        {
            return View();
        }
        /// <summary>
        /// Loads every activity through an empty filter and sorts by highest ID first. Kendo then
        /// applies the grid's paging, sorting and filtering to that list in memory. AllowGet is
        /// needed because the grid reads with GET.
        /// </summary>
        public JsonResult GetActivityManagementGrid([DataSourceRequest] Kendo.Mvc.UI.DataSourceRequest request)
        {

            ActivityFilter filter = new ActivityFilter();
            DataSourceResult result = activityService.GetActivities(filter).OrderByDescending(x => x.ActivityID).ToDataSourceResult(request);
            return Json(result, JsonRequestBehavior.AllowGet);
        }
        public ActionResult CreateActivity()
        {
            return View();
        }
        public PartialViewResult _Step1()
        {
            return PartialView();
        }
        public PartialViewResult _Step2()
        {
            return PartialView();
        }
        /// <summary>
        /// Builds an Activity with its images and sessions in memory and saves it in a single
        /// service call. Image files are written only after that save succeeds. Image mappings are
        /// created only for Register activities, and each session's mail settings depend on the
        /// activity type.
        /// </summary>
        [HttpPost]
        public JsonResult CreateActivity(ActivityViewModel activityViewModel, List<HttpPostedFileBase> files)
        {
            // The posted view model is copied field by field, and IsDelete is forced to false so a
            // new activity never starts out deleted.
            Activity activity = new Activity();
            activity.ActivityName = activityViewModel.ActivityName;
            activity.ActivityHrefName = activityViewModel.ActivityHrefName;
            activity.Description = activityViewModel.Description;
            activity.Organizer = activityViewModel.Organizer;
            activity.IsShow = activityViewModel.IsShow;
            activity.IsDelete = false;
            activity.ActivityTypes = activityViewModel.ActivityTypes;

            // An image's position in files decides its role: slot 0 is the web image and slot 1
            // the email image. Any file that fails the image check rejects the whole request
            // before anything is saved.
            if (files != null&& activity.ActivityTypes == (int)ActivityTypeEnum.Register)
            {
                int imgUseType = 0;
                foreach (var file in files)
                {
                    // A null entry marks an empty upload slot. It still advances the slot counter
                    // but produces no mapping, so files = [null, b.png] makes b.png the email
                    // image.
                    if (file == null) { imgUseType++; continue; }
                    if (!IsImage(file)) return Json(new ResultModel { IsSuccessful = false, ResultMessage = "圖片只能是 jpg、jpeg、png、gif 或 bmp 檔" }, JsonRequestBehavior.AllowGet);
                    ActivityImageMapping imageMapping = new ActivityImageMapping();
                    imageMapping.ImageName = Path.GetFileNameWithoutExtension(file.FileName);
                    imageMapping.Extension = Path.GetExtension(file.FileName);
                    // The GUID becomes the stored file name. It is fixed here, before upload, so
                    // the session mail built below can already embed the final image URL.
                    imageMapping.ImageFieldName = Guid.NewGuid();
                    imageMapping.CreatedDateTime = DateTime.Now;
                    imageMapping.ActivityImageMappingID= Guid.NewGuid();
                    imageMapping.IsDelete = false;
                    imageMapping.IsShow = true;
                    // Only the first two slots get a use type here; files after the second keep
                    // whatever ImageUseType a new mapping starts with.
                    if (imgUseType == 0)
                    {
                        imageMapping.ImageUseType = (int)ImageUseTypeEnum.WebImage;
                    }
                    else if (imgUseType == 1)
                    {
                        imageMapping.ImageUseType = (int)ImageUseTypeEnum.EmailImage;
                    }
                    imgUseType++;
                    activity.ActivityImageMapping.Add(imageMapping);
                }
            }
            if (activityViewModel.Sessions != null)
            {
                foreach (var session in activityViewModel.Sessions)
                {
                    Session newses = new Session();
                    newses.SessionName = session.SessionName;
                    newses.Time = session.Time;
                    newses.Place = session.Place;
                    newses.CheckInTimeText = session.CheckInTimeText;
                    newses.Lecturer = session.Lecturer;
                    // Session descriptions are not taken from the form and are stored as null.
                    newses.Description = null;
                    newses.RegStartDate = session.RegStartDate;
                    newses.RegEndDate = session.RegEndDate;
                    // For Register activities, the mail embeds the email image from the mappings
                    // just added, or an empty URL if there is none. The URL is the ImageUrl
                    // setting followed by the GUID and extension, which is the same name the file
                    // is saved under later.
                    if (activity.ActivityTypes == (int)ActivityTypeEnum.Register)
                    {
                        newses.IsSendMail = true;
                        // The subject is fixed text plus the activity name. EditActivity,
                        // EditSession and CreateSession use the same format, so all sessions'
                        // subjects stay alike.
                        newses.MailSubject = string.Format("報名完成--{0}", activity.ActivityName);
                        var emailimage = activity.ActivityImageMapping.Where(x => x.ImageUseType == (int)ImageUseTypeEnum.EmailImage).FirstOrDefault();
                        newses.MailContent = MailHelper.ActivityMailContent(activity.ActivityName, session.SessionName, session.Time, session.Place, session.CheckInTimeText, activity.Description, activity.Organizer,
                            emailimage == null ? "" : ConfigurationManager.AppSettings["ImageUrl"] + emailimage.ImageFieldName + emailimage.Extension);

                    }
                    else if (activity.ActivityTypes == (int)ActivityTypeEnum.GatherList)
                    {
                        newses.IsSendMail = false;
                        newses.MailSubject = null;
                        newses.MailContent = null;
                    }
                    newses.IsDelete = false;
                    newses.IsShow = true;
                    // A new session starts with zero applications, and its Limit is copied as
                    // posted.
                    newses.Applications = 0;
                    newses.Limit = session.Limit;
                    activity.Session.Add(newses);
                }
            }
            var result = activityService.CreateActivity(activity);
            
            // Files are written only once the activity record exists. Any exception during saving
            // or uploading turns the response into a failure carrying the exception message, but
            // the activity that was already saved stays in place.
            if (result.IsSuccessful && activity.ActivityTypes == (int)ActivityTypeEnum.Register)
            {
                try
                {
                    if (files != null)
                    {
                        int imgUseType = 0;
                        // Nulls are skipped here just as the first loop skipped them when adding
                        // mappings, so the n-th non-null file lines up with the n-th mapping. For
                        // example, files = [null, b.png] gives b.png index 0, which is its own
                        // mapping. This depends on ActivityImageMapping keeping insertion order.
                        foreach (var file in files.Where(x => x != null))
                        {
                            var imageMapping = activity.ActivityImageMapping.ToList()[imgUseType];

                            // The folder is created on demand, so the first upload on a fresh
                            // deployment still finds a place to write.
                            string path = Server.MapPath("~/Content/FileUploads");
                            if (!Directory.Exists(path))
                            {
                                Directory.CreateDirectory(path);
                            }
                            // The local copy and the FTP upload both use the GUID-plus-extension
                            // name that the stored URL points to.
                            string uploadfile = Path.Combine(path, imageMapping.ImageFieldName.ToString() + imageMapping.Extension);
                            file.SaveAs(uploadfile);

                            // Each upload replaces result, so the response reports the outcome of
                            // the last file uploaded.
                            result = FTPHelper.FTPUpload(file, uploadfile, imageMapping.ImageFieldName.ToString() + imageMapping.Extension);
                            imgUseType++;
                        }
                    }

                }
                catch (Exception ex)
                {
                    result.ResultMessage = ex.Message;
                    result.IsSuccessful = false;
                }
            }
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Loads the activity for the edit form. For Register activities, the URLs of the current
        /// visible, non-deleted web and email images are passed to the view; an empty string stands
        /// for a missing image.
        /// </summary>
        public ActionResult EditActivity(int ActivityID)
        {
            ActivityFilter filter = new ActivityFilter();
            filter.ActivityID = ActivityID;
            var result = activityService.GetActivities(filter).FirstOrDefault();
            // Only Register activities set these ViewBag entries; for other types they stay unset.
            if (result.ActivityTypes == (int)ActivityTypeEnum.Register)
            {
                var webimage = result.ActivityImageMappings.Where(x => x.ImageUseType == (int)ImageUseTypeEnum.WebImage && x.IsShow && x.IsDelete == false).FirstOrDefault();
                var emailimage = result.ActivityImageMappings.Where(x => x.ImageUseType == (int)ImageUseTypeEnum.EmailImage && x.IsShow && x.IsDelete == false).FirstOrDefault();
                ViewBag.webImageUrl= webimage != null ? ConfigurationManager.AppSettings["ImageUrl"] + webimage.ImageFieldName + webimage.Extension : "";
                ViewBag.emailImageUrl = emailimage != null ? ConfigurationManager.AppSettings["ImageUrl"] + emailimage.ImageFieldName + emailimage.Extension : "";                
            }
            return View(result);
        }
        /// <summary>
        /// Saves the activity fields, then, for Register activities, replaces each uploaded image.
        /// Both files are type-checked before anything changes, so a bad file leaves the activity
        /// untouched. Each step assigns result, so the JSON reflects the last step that ran.
        /// </summary>
        [HttpPost]
        public JsonResult EditActivity(ActivityViewModel activityViewModel, HttpPostedFileBase webImageFile, HttpPostedFileBase emailImageFile)
        {
            if ((webImageFile != null && !IsImage(webImageFile)) || (emailImageFile != null && !IsImage(emailImageFile)))
                return Json(new ResultModel { IsSuccessful = false, ResultMessage = "圖片只能是 jpg、jpeg、png、gif 或 bmp 檔" }, JsonRequestBehavior.AllowGet);
            // The activity fields are saved before any image work. If this save fails, no image is
            // touched and that failure is returned.
            var result = activityService.EditActivity(activityViewModel);
            if (result.IsSuccessful && activityViewModel.ActivityTypes == (int)ActivityTypeEnum.Register)
            {
                // Replacing an image first deletes the activity's existing mappings of that use
                // type, then adds a new mapping with a fresh GUID, and only then writes the file
                // locally and uploads it. A failed delete or insert skips all the later steps.
                if (webImageFile != null)
                {
                    // Only web-image mappings are deleted here, so the email image survives a web
                    // image change.
                    result = activityService.DeleteActivityImages(new ActivityFilter { ActivityID = activityViewModel.ActivityID, ImageUseType = (int)ImageUseTypeEnum.WebImage });
                    if (result.IsSuccessful)
                    {
                        ActivityImageMapping imageMapping = new ActivityImageMapping();
                        imageMapping.ImageUseType = (int)ImageUseTypeEnum.WebImage;
                        imageMapping.ImageName = Path.GetFileNameWithoutExtension(webImageFile.FileName);
                        imageMapping.Extension = Path.GetExtension(webImageFile.FileName);
                        imageMapping.ImageFieldName = Guid.NewGuid();
                        imageMapping.ActivityImageMappingID = Guid.NewGuid();
                        imageMapping.ActivityID = activityViewModel.ActivityID;
                        imageMapping.CreatedDateTime = DateTime.Now;
                        imageMapping.IsShow = true;
                        imageMapping.IsDelete = false;
                        result = activityService.CreateActivityImages(new List<ActivityImageMapping>() { imageMapping });
                        if (result.IsSuccessful)
                        {
                            string path = Server.MapPath("~/Content/FileUploads");
                            if (!Directory.Exists(path))
                            {
                                Directory.CreateDirectory(path);
                            }
                            string uploadfile = Path.Combine(path, imageMapping.ImageFieldName.ToString() + imageMapping.Extension);
                            webImageFile.SaveAs(uploadfile);

                            result = FTPHelper.FTPUpload(webImageFile, uploadfile, imageMapping.ImageFieldName.ToString() + imageMapping.Extension);

                        }
                    }

                }
                // The email image goes through the same replace steps. In addition, every session
                // of the activity has its mail subject and body rebuilt, because the body embeds
                // the image URL and would otherwise still point at the old file.
                if (emailImageFile != null)
                {
                    result = activityService.DeleteActivityImages(new ActivityFilter { ActivityID = activityViewModel.ActivityID, ImageUseType = (int)ImageUseTypeEnum.EmailImage });
                    if (result.IsSuccessful)
                    {
                        ActivityImageMapping imageMapping = new ActivityImageMapping();
                        imageMapping.ImageUseType = (int)ImageUseTypeEnum.EmailImage;
                        imageMapping.ImageName = Path.GetFileNameWithoutExtension(emailImageFile.FileName);
                        imageMapping.Extension = Path.GetExtension(emailImageFile.FileName);
                        imageMapping.ImageFieldName = Guid.NewGuid();
                        imageMapping.ActivityImageMappingID = Guid.NewGuid();
                        imageMapping.ActivityID = activityViewModel.ActivityID;
                        imageMapping.CreatedDateTime = DateTime.Now;
                        imageMapping.IsShow = true;
                        imageMapping.IsDelete = false;
                        result = activityService.CreateActivityImages(new List<ActivityImageMapping>() { imageMapping });
                        if (result.IsSuccessful)
                        {
                            string path = Server.MapPath("~/Content/FileUploads");
                            if (!Directory.Exists(path))
                            {
                                Directory.CreateDirectory(path);
                            }
                            string uploadfile = Path.Combine(path, imageMapping.ImageFieldName.ToString() + imageMapping.Extension);
                            emailImageFile.SaveAs(uploadfile);

                            result = FTPHelper.FTPUpload(emailImageFile, uploadfile, imageMapping.ImageFieldName.ToString() + imageMapping.Extension);


                            // Sessions are reloaded from storage so that all their other fields
                            // can be written back unchanged.
                            SessionFilter sessionFilter = new SessionFilter();
                            sessionFilter.ActivityID = activityViewModel.ActivityID;
                            var sessions = sessionService.GetSessions(sessionFilter);
                            var sessionList = new List<SessionViewModel>();
                            // If the activity has no sessions, result keeps the outcome of the FTP
                            // upload.
                            if (sessions.Count > 0)
                            {

                                foreach (var session in sessions)
                                {
                                    // Only the mail subject and content are regenerated, using the
                                    // posted activity name, description and organizer. All other
                                    // fields are copied from the stored session, so EditSession
                                    // writes them back as they were.
                                    SessionViewModel model = new SessionViewModel
                                    {
                                        SessionID = session.SessionID,
                                        ActivityID = session.ActivityID,
                                        SessionName = session.SessionName,
                                        Time = session.Time,
                                        Place = session.Place,
                                        CheckInTimeText = session.CheckInTimeText,
                                        Lecturer = session.Lecturer,
                                        Description = session.Description,
                                        RegStartDate = session.RegStartDate,
                                        RegEndDate = session.RegEndDate,
                                        IsSendMail = session.IsSendMail,
                                        MailSubject = string.Format("報名完成--{0}", activityViewModel.ActivityName),
                                        MailContent = MailHelper.ActivityMailContent(activityViewModel.ActivityName, session.SessionName, session.Time, session.Place, session.CheckInTimeText, activityViewModel.Description, activityViewModel.Organizer,
                                         ConfigurationManager.AppSettings["ImageUrl"] + imageMapping.ImageFieldName.ToString() + imageMapping.Extension),
                                        IsDelete = session.IsDelete,
                                        IsShow = session.IsShow,
                                        Applications = session.Applications,
                                        Limit = session.Limit
                                    };
                                    sessionList.Add(model);
                                }
                                // All sessions are updated in a single service call.
                                result = sessionService.EditSession(sessionList);
                            }
                        }

                    }
                }
            }
           
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Passes the activity ID to the service, which decides what deleting involves.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public JsonResult DeleteActivity(int ActivityID)
        {
            ActivityFilter filter = new ActivityFilter();
            filter.ActivityID = ActivityID;
            var result = activityService.DeleteActivity(filter);

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Checks only the file name's extension, not the file content, and ignores case. For
        /// example, "photo.JPG" passes, "a.jpg.exe" yields ".exe" and fails, and a name with no
        /// extension yields an empty string and fails.
        /// </summary>
        private static bool IsImage(HttpPostedFileBase file)
        {
            return new[] { ".jpg", ".jpeg", ".png", ".gif", ".bmp" }.Contains(Path.GetExtension(file.FileName).ToLower());
        }
        #endregion

        #region 場次管理  
        /// <summary>
        /// Passes the activity's ID, name and type to the view. The name and type come from the
        /// query string, not from storage.
        /// </summary>
        public ActionResult Sessions(int ActivityID, string ActivityName, int ActivityTypes)
        {
            ViewBag.activityID = ActivityID;
            ViewBag.activityName = ActivityName;
            ViewBag.activityTypes = ActivityTypes;
            return View();
        }
        /// <summary>
        /// All returned sessions share the filtered ActivityID, so the descending sort keeps the
        /// service's order (LINQ ordering is stable). Kendo then applies the grid request on top of
        /// that order.
        /// </summary>
        public JsonResult GetSessionGrid([DataSourceRequest] Kendo.Mvc.UI.DataSourceRequest request, int ActivityID)
        {

            SessionFilter filter = new SessionFilter();
            filter.ActivityID = ActivityID;
            DataSourceResult result = sessionService.GetSessions(filter).OrderByDescending(x => x.ActivityID).ToDataSourceResult(request);
            return Json(result, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Loads one session for editing; an unknown ID gives the view a null model.
        /// </summary>
        public ActionResult EditSession(int SessionID, string ActivityName, int ActivityTypes)
        {
            SessionFilter filter = new SessionFilter();
            filter.SessionID = SessionID;
            var result = sessionService.GetSessions(filter).FirstOrDefault();

            ViewBag.activityTypes = ActivityTypes;

            ViewBag.activityName = ActivityName;
            return View(result);
        }
        /// <summary>
        /// The posted ActivityTypes value decides the mail settings. For Register, the activity is
        /// reloaded and the subject and body are rebuilt from its stored name, description,
        /// organizer and email image, plus the posted session details. GatherList clears the mail
        /// fields, and any other value keeps what was posted.
        /// </summary>
        [HttpPost]
        public JsonResult EditSession(SessionViewModel model, int ActivityTypes)
        {
            ResultModel result = new ResultModel();
            if (ActivityTypes == (int)ActivityTypeEnum.Register)
            {


                ActivityFilter filter = new ActivityFilter();
                filter.ActivityID = model.ActivityID;
                var activity = activityService.GetActivities(filter).FirstOrDefault();
                // If the activity is missing, a failure is returned before any session is saved.
                if (activity == null)
                {
                    result.IsSuccessful = false;
                    result.ResultMessage = "撈取該場次活動發生錯誤";
                    return Json(result, JsonRequestBehavior.AllowGet);
                }

                // Any email-image mapping counts here, whatever its IsShow or IsDelete flags. With
                // no such mapping, the mail carries an empty image URL.
                var emailimage = activity.ActivityImageMappings.Where(x => x.ImageUseType == (int)ImageUseTypeEnum.EmailImage).FirstOrDefault();
                string imgUrl = emailimage == null ? "" : ConfigurationManager.AppSettings["ImageUrl"] + emailimage.ImageFieldName + emailimage.Extension;
                model.IsSendMail = true;
                model.MailSubject = string.Format("報名完成--{0}", activity.ActivityName);
                model.MailContent = MailHelper.ActivityMailContent(activity.ActivityName, model.SessionName, model.Time, model.Place, model.CheckInTimeText, activity.Description, activity.Organizer, imgUrl);
  
            }
            else if (ActivityTypes == (int)ActivityTypeEnum.GatherList)
            {
                model.IsSendMail = false;
                model.MailSubject = null;
                model.MailContent = null;
            }
            // The service takes a list, so the single session is wrapped in one.
            result = sessionService.EditSession(new List<SessionViewModel> { model });
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Supplies the parent activity's ID, name and type to the create form.
        /// </summary>
        public ActionResult CreateSession(int ActivityID, string ActivityName, int ActivityTypes)
        {
            ViewBag.activityID = ActivityID;
            ViewBag.activityTypes = ActivityTypes;
            ViewBag.activityName = ActivityName;
            return View();
        }

        /// <summary>
        /// Builds the session from the posted fields with zero applications and a null description.
        /// It then applies the same type-based mail rules as EditSession before saving.
        /// </summary>
        [HttpPost]
        public JsonResult CreateSession(SessionViewModel model, int ActivityTypes)
        {
            Session session = new Session
            {
                ActivityID = model.ActivityID,
                SessionName = model.SessionName,
                Time = model.Time,
                Place = model.Place,
                CheckInTimeText = model.CheckInTimeText,
                Lecturer = model.Lecturer,
                Description = null,
                RegStartDate = model.RegStartDate,
                RegEndDate = model.RegEndDate,
                IsDelete = false,
                IsShow = model.IsShow,
                Applications = 0,
                Limit = model.Limit,
            };
            ResultModel result = new ResultModel();
            if (ActivityTypes == (int)ActivityTypeEnum.Register)
            {
                ActivityFilter filter = new ActivityFilter();
                filter.ActivityID = model.ActivityID;
                var activity = activityService.GetActivities(filter).FirstOrDefault();
                if (activity == null)
                {
                    result.IsSuccessful = false;
                    result.ResultMessage = "撈取活動發生錯誤";
                    return Json(result, JsonRequestBehavior.AllowGet);
                }
                var emailimage = activity.ActivityImageMappings.Where(x => x.ImageUseType == (int)ImageUseTypeEnum.EmailImage).FirstOrDefault();
                string imgUrl = emailimage == null ? "" : ConfigurationManager.AppSettings["ImageUrl"] + emailimage.ImageFieldName + emailimage.Extension;
                session.IsSendMail = true;
                session.MailSubject = string.Format("報名完成--{0}", activity.ActivityName);
                session.MailContent = MailHelper.ActivityMailContent(activity.ActivityName, model.SessionName, model.Time, model.Place, model.CheckInTimeText, activity.Description, activity.Organizer, imgUrl);
            }
            else if (ActivityTypes == (int)ActivityTypeEnum.GatherList)
            {
                session.IsSendMail = false;
                session.MailSubject = null;
                session.MailContent = null;
            }
            result = sessionService.CreateSession(session);
            return Json(result, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Returns only the visible sessions of an activity. The session and member IDs are passed
        /// to the view unchanged.
        /// </summary>
        public PartialViewResult _Sessions(int ActivityID, int SessionID, int MemberID)
        {
            var sessions = sessionService.GetSessions(new SessionFilter { ActivityID = ActivityID });
            var result = sessions.Where(x => x.IsShow).ToList();
            ViewBag.sessionID = SessionID;
            ViewBag.memberID = MemberID;
            return PartialView(result);
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        public JsonResult DeleteSession(int SessionID)
        {
            SessionFilter filter = new SessionFilter();
            filter.SessionID = SessionID;
            var result = sessionService.DeleteSession(filter);

            return Json(result, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region 報名管理
        /// <summary>
        /// Looks up the activity name by ID for the page heading; the other values come from the
        /// query string.
        /// </summary>
        public ActionResult Register(int SessionID, string SessionName, int ActivityID, int ActivityTypes)
        {
            ViewBag.sessionID = SessionID;
            ViewBag.sessionName = SessionName;
            ViewBag.activityName = activityService.GetActivities(new ActivityFilter { ActivityID = ActivityID }).FirstOrDefault().ActivityName;
            ViewBag.activityID = ActivityID;
            ViewBag.activityTypes = ActivityTypes;
            return View();
        }
        /// <summary>
        /// Loads the session's registrations and fetches all their members in one call. It then
        /// copies each member's details onto the matching registration by MemberID. A registration
        /// whose member is not found keeps its Member data as loaded.
        /// </summary>
        public JsonResult GetRegisterGrid([DataSourceRequest] Kendo.Mvc.UI.DataSourceRequest request, int SessionID)
        {

            RegisterFilter filter = new RegisterFilter();
            filter.SessionID = SessionID;
            var registers = registerService.GetRegisters(filter);
            MemberFilter memberFilter = new MemberFilter();
            // The IDs are collected first so that members come from a single service call rather
            // than one call per registration.
            memberFilter.MemberIDs = registers.Select(x => (int)x.MemberID).ToList();
            var members = memberService.GetMembers(memberFilter);
            if (registers.Count > 0)
            {
                foreach (var registerModel in registers)
                {
                    // This is a linear scan for each registration, so the cost grows with the
                    // number of registrations times the number of members.
                    var member = members.Where(x => x.MemberID == registerModel.MemberID).FirstOrDefault();
                    if (member != null)
                    {
                        registerModel.Member.MemberID = member.MemberID;
                        registerModel.Member.UserName = member.UserName;
                        registerModel.Member.NickName = member.NickName;
                        registerModel.Member.SecondaryEmail = member.SecondaryEmail;
                        registerModel.Member.PrimaryEmail = member.PrimaryEmail;
                        registerModel.Member.MobilePhone = member.MobilePhone;
                        registerModel.Member.CreatedDate = member.CreatedDate;
                    }
                }
            }
            // Kendo applies the grid's paging and sorting to the joined list in memory.
            DataSourceResult result = registers.ToDataSourceResult(request);
            return Json(result, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Builds the same member-joined registration list as GetRegisterGrid and hands an
        /// eleven-column table to ExcelHelper under the session name. The action itself returns
        /// nothing.
        /// </summary>
        public void Excel_Export_Save(int SessionID,string SessionName)
        {
            RegisterFilter filter = new RegisterFilter();
            filter.SessionID = SessionID;
            var registers = registerService.GetRegisters(filter);
            MemberFilter memberFilter = new MemberFilter();
            memberFilter.MemberIDs = registers.Select(x => (int)x.MemberID).ToList();
            var members = memberService.GetMembers(memberFilter);
            if (registers.Count > 0)
            {
                foreach (var registerModel in registers)
                {
                    var member = members.Where(x => x.MemberID == registerModel.MemberID).FirstOrDefault();
                    if (member != null)
                    {
                        registerModel.Member.MemberID = member.MemberID;
                        registerModel.Member.UserName = member.UserName;
                        registerModel.Member.NickName = member.NickName;
                        registerModel.Member.SecondaryEmail = member.SecondaryEmail;
                        registerModel.Member.PrimaryEmail = member.PrimaryEmail;
                        registerModel.Member.MobilePhone = member.MobilePhone;
                        registerModel.Member.CreatedDate = member.CreatedDate;
                    }
                }
            }
            // The header order must match the order in which texts are added to each row below,
            // and each row contributes exactly eleven values.
            ExcelModel excel = new ExcelModel();
            excel.Headers.Add("報到序號");
            excel.Headers.Add("姓名");
            excel.Headers.Add("暱稱");
            excel.Headers.Add("E-mail");
            excel.Headers.Add("行動電話");
            excel.Headers.Add("身份別");
            excel.Headers.Add("訊息來源");
            excel.Headers.Add("其他來源");
            excel.Headers.Add("大人人數");
            excel.Headers.Add("小孩人數");
            excel.Headers.Add("報名時間");
            foreach (var item in registers)
            {

                ContentModel content = new ContentModel();
                content.Texts = new List<string>();
                content.Texts.Add(item.RegNO);
                content.Texts.Add(item.Member.UserName);
                content.Texts.Add(item.Member.NickName);
                // The E-mail column uses SecondaryEmail only.
                content.Texts.Add(item.Member.SecondaryEmail);
                content.Texts.Add(item.Member.MobilePhone);
                #region 報名身份
                // An empty mapping list writes a single space instead of an empty cell.
                if (item.RegisterIdentityMappings.Count == 0)
                {
                    content.Texts.Add(" ");
                }
                else
                {                   
                    // Each known identity appends its label followed by a backtick, so two
                    // identities give "label1`label2`" with a trailing backtick. Unknown values
                    // add nothing.
                    string RegisterIdentityMemo = "";
                    foreach (var identity in item.RegisterIdentityMappings)
                    {
                        switch (identity.Identity)
                        {
                            case (int)IdentityEnum.ParentChildMember:
                                RegisterIdentityMemo += "親子館會員`";
                                break;
                            case (int)IdentityEnum.ParentChildClassroomStudent:
                                RegisterIdentityMemo += "親子教室學員`";
                                break;
                            case (int)IdentityEnum.LittleSunMagazineSubscriber:
                                RegisterIdentityMemo += "小太陽雜誌訂戶`";
                                break;
                            case (int)IdentityEnum.StudyVIPMember:
                                RegisterIdentityMemo += "書房VIP會員`";
                                break;
                            case (int)IdentityEnum.KIMYMMember:
                                RegisterIdentityMemo += "樂育相關網站會員`";
                                break;
                            case (int)IdentityEnum.Other:
                                RegisterIdentityMemo += "以上皆非`";
                                break;
                            default:
                                RegisterIdentityMemo = RegisterIdentityMemo == null ? "" : RegisterIdentityMemo;
                                break;
                        }
                    }
                  
                    content.Texts.Add(RegisterIdentityMemo);
                }
                #endregion
                #region 訊息來源
                // Declared outside the branch so the "other source" column is written for every
                // row, left empty when there are no mappings or no Other entry.
                string InformationOtherMemo = "";
                if (item.RegisterSourceOfInformationMappings.Count==0)
                {
                    content.Texts.Add(" ");
                    InformationOtherMemo = "";
                }
                else
                {                
                    string RegisterInformationMemo = "";
                    foreach (var infomation  in item.RegisterSourceOfInformationMappings)
                    {                        
                        switch (infomation.Information)
                        {                          
                            case (int)InformationEnum.LittleSunChildrenMagazineOneToThree:
                                RegisterInformationMemo += "小太陽雜誌1-3歲`";
                                break;
                            case (int)InformationEnum.LittleSunChildrenMagazineFourToSeven:
                                RegisterInformationMemo += "小太陽雜誌4-7歲`";
                                break;
                            case (int)InformationEnum.PrilenorParentingStudy:
                                RegisterInformationMemo += "樂育親子書房`";
                                break;
                            case (int)InformationEnum.KIMY:
                                RegisterInformationMemo += "樂育相關網站`";
                                break;
                            case (int)InformationEnum.EPaper:
                                RegisterInformationMemo += "電子報`";
                                break;
                            case (int)InformationEnum.PrilenorXiaoSunFans:
                                RegisterInformationMemo += "樂育小太陽粉絲團`";
                                break;
                            case (int)InformationEnum.KIMYFans:
                                RegisterInformationMemo += "樂育奇蜜粉絲團`";
                                break;
                            case (int)InformationEnum.InformOthers:
                                RegisterInformationMemo += "他人告知`";
                                break;
                            case (int)InformationEnum.PeopleASk:
                                RegisterInformationMemo += "主動詢問`";
                                break;
                            case (int)InformationEnum.SMS:
                                RegisterInformationMemo += "簡訊通知`";
                                break;
                            case (int)InformationEnum.Other:
                                RegisterInformationMemo += "其他`";
                                // Free text from each Other entry is joined with no separator.
                                InformationOtherMemo += infomation.OthrtInformation;
                                break;
                            default:
                                RegisterInformationMemo = RegisterInformationMemo == null ? "" : RegisterInformationMemo;
                                break;
                        }                       
                    }
                   
                    content.Texts.Add(RegisterInformationMemo);
                }
                content.Texts.Add(InformationOtherMemo);
                #endregion
                // A null head count is exported as "0".
                content.Texts.Add(item.AdultCount == null ? "0" : item.AdultCount.ToString());
                content.Texts.Add(item.ChildCount == null ? "0" : item.ChildCount.ToString());
                // Only the date part is exported, formatted by the server's current culture.
                content.Texts.Add(item.CreateDate.ToShortDateString());
                excel.Contents.Add(content);
            }
            ExcelHelper.ExportExcel(excel, SessionName);
           
        }

        /// <summary>
        /// Sends a reminder mail to a single member when MemberID is non-zero, or to every
        /// registrant of the session when MemberID is 0. The session's stored mail body serves as
        /// the message template.
        /// </summary>
        public JsonResult SendEmail(int SessionID, int MemberID, string ActivityName)
        {
            ResultModel result = new ResultModel();
            var sessions = sessionService.GetSessions(new SessionFilter { SessionID = SessionID });
            // Without a session there is no mail template, so the request fails early.
            SessionViewModel session = sessions.FirstOrDefault();
            if (session == null)
            {
                result.IsSuccessful = false;
                result.ResultMessage = "找不到場次資訊";
                return Json(result, JsonRequestBehavior.AllowGet);
            }
            List<RegisterViewModel> registerModels = registerService.GetRegisters(new RegisterFilter { SessionID = SessionID });
            MemberFilter memberFilter = new MemberFilter();
            memberFilter.MemberIDs = new List<int>();
            // With MemberID 0, member IDs of 0 are dropped. With a specific ID, that member is
            // mailed even if not registered, in which case regNO stays empty.
            if (MemberID == 0)
            {
                memberFilter.MemberIDs = registerModels.Select(x => (int)x.MemberID).Where(x => x != 0).ToList();

            }
            else
            {
                memberFilter.MemberIDs.Add(MemberID);
            }
            // The member lookup is skipped when no IDs remain. An empty member list ends the
            // request with a failure message.
            var members = memberFilter.MemberIDs.Count == 0 ? new List<MemberViewModel>() : memberService.GetMembers(memberFilter);
            if (members.Count == 0)
            {
                result.IsSuccessful = false;
                result.ResultMessage = "沒有可發送的報名者";
                return Json(result, JsonRequestBehavior.AllowGet);
            }
            foreach (var member in members)
            {
                // SecondaryEmail is used when present, otherwise PrimaryEmail.
                string email = string.IsNullOrEmpty(member.SecondaryEmail) ? member.PrimaryEmail : member.SecondaryEmail;
                RegisterViewModel register = registerModels.Where(x => x.MemberID == member.MemberID).FirstOrDefault();
                string regNO = "";
                if (register != null)
                {
                    regNO = register.RegNO;
                }
                try
                {
                    // Addresses that fail EmailIsValid are skipped without changing result.
                    if (MailHelper.EmailIsValid(email))
                    {
                        ActivityModel.Base.MailData mailData = new ActivityModel.Base.MailData();
                        mailData.Subject = string.Format("活動提醒-{0}", ActivityName);
                        // MailContent is treated as a composite format string: {0} receives the
                        // UserName (or NickName when UserName is empty) and {1} receives the
                        // registration number.
                        mailData.Content = string.Format(session.MailContent, string.IsNullOrEmpty(member.UserName) ? member.NickName : member.UserName, regNO);
                        MailHelper.SendMail(mailData, ConfigurationManager.AppSettings["MailHost"], ConfigurationManager.AppSettings["MailFrom"], email);
                    }

                }
                catch (Exception ex)
                {

                    // A failure is recorded and the loop moves on to the next member, so one
                    // failed send does not stop the rest. The message kept is the one from the
                    // last error.
                    result.IsSuccessful = false;
                    result.ResultMessage = ex.Message;
                }


            }
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Counts identity mappings, not registrants, so a registration with two identities adds to
        /// two counters. For example, registrations [ParentChildMember, Other] and [Other] give
        /// [1,0,0,0,0,2].
        /// </summary>
        public ActionResult SessionIdentityReport(int SessionID, string SessionName, int ActivityID, int ActivityTypes)
        {
            var registers = registerService.GetRegisters(new RegisterFilter { SessionID = SessionID });
            int ParentChild = 0;
            int ParentingClassroom = 0;
            int LittleSunMagazine = 0;
            int BookroomVIP = 0;
            int ISunlandArticle = 0;
            int Other = 0;
            foreach (var item in registers)
            {
                foreach (var identity in item.RegisterIdentityMappings)
                {                   
                    switch (identity.Identity)
                    {
                        case (int)IdentityEnum.ParentChildMember:
                            ParentChild++;
                            break;
                        case (int)IdentityEnum.ParentChildClassroomStudent:
                            ParentingClassroom++;
                            break;
                        case (int)IdentityEnum.LittleSunMagazineSubscriber:
                            LittleSunMagazine++;
                            break;
                        case (int)IdentityEnum.StudyVIPMember:
                            BookroomVIP++;
                            break;
                        case (int)IdentityEnum.KIMYMMember:
                            ISunlandArticle++;
                            break;
                        case (int)IdentityEnum.Other:
                            Other++;
                            break;                       
                    }
                }
            }
            ViewBag.sessionName = SessionName;
            // The view reads the counts by position in this array. Identity values outside the
            // listed cases are not counted anywhere.
            int[] IdentityCountList = { ParentChild, ParentingClassroom, LittleSunMagazine, BookroomVIP, ISunlandArticle, Other };
            ViewBag.identityCountList = IdentityCountList;
            ViewBag.activityID = ActivityID;
            ViewBag.sessionID = SessionID;
            ViewBag.activityTypes = ActivityTypes;            
            return View();
        }
        /// <summary>
        /// Counts information-source mappings for each source across the session's registrations,
        /// per mapping rather than per registrant, like the identity report.
        /// </summary>
        public ActionResult SessionInformationReport(int SessionID, string SessionName, int ActivityID, int ActivityTypes)
        {
            var registers = registerService.GetRegisters(new RegisterFilter { SessionID = SessionID });
            int MagazineToYear0_2 = 0;
            int MagazineToYear3_6 = 0;
            int ParentingBookroom = 0;
            int Website = 0;
            int Magazine = 0;
            int LittleSunFansPage = 0;
            int CuminsFansPage = 0;
            int NoticeByOthers = 0;
            int ActiveInquiry = 0;
            int SMSNotice = 0;
            int Other = 0;
            foreach (var item in registers)
            {
                foreach (var informationMapping in item.RegisterSourceOfInformationMappings)
                {
                    switch (informationMapping.Information)
                    {                        
                        case (int)InformationEnum.LittleSunChildrenMagazineOneToThree:
                            MagazineToYear0_2++;
                            break;
                        case (int)InformationEnum.LittleSunChildrenMagazineFourToSeven:
                            MagazineToYear3_6++;
                            break;
                        case (int)InformationEnum.PrilenorParentingStudy:
                            ParentingBookroom++;
                            break;
                        case (int)InformationEnum.KIMY:
                            Website++;
                            break;
                        case (int)InformationEnum.EPaper:
                            Magazine++;
                            break;
                        case (int)InformationEnum.PrilenorXiaoSunFans:
                            LittleSunFansPage++;
                            break;
                        case (int)InformationEnum.KIMYFans:
                            CuminsFansPage++;
                            break;
                        case (int)InformationEnum.InformOthers:
                            NoticeByOthers++;
                            break;
                        case (int)InformationEnum.PeopleASk:
                            ActiveInquiry++;
                            break;
                        case (int)InformationEnum.SMS:
                            SMSNotice++;
                            break;
                        case (int)InformationEnum.Other:
                            Other++;
                            break;                        
                    }
                }
            }
            // Eleven counts in the order of the switch cases; the view depends on each count's
            // position.
            int[] InformationCountList = { MagazineToYear0_2, MagazineToYear3_6, ParentingBookroom, Website, Magazine, LittleSunFansPage, CuminsFansPage, NoticeByOthers, ActiveInquiry, SMSNotice, Other };
            ViewBag.InformationCountList = InformationCountList;
            ViewBag.activityID = ActivityID;
            ViewBag.sessionID = SessionID;
            ViewBag.sessionName = SessionName;
            ViewBag.activityTypes = ActivityTypes;
           
            return View();
        }
        /// <summary>
        /// Moves a member's registration. The filter names the original session, and the model
        /// carries the member and the target session; the service performs the move.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public JsonResult EditRegisterSession(int OrgSessionID, int MemberID,int NewSessionID)
        {
            RegisterViewModel registerModel = new RegisterViewModel();
            registerModel.MemberID = MemberID;
            registerModel.SessionID = NewSessionID;
            RegisterFilter filter = new RegisterFilter();
            filter.SessionID = OrgSessionID;
            ResultModel result = registerService.EditRegisterSession(filter, registerModel);
            return Json(result, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Removes the member's registration for the given session through the service.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public JsonResult DeleteRegister(int SessionID, int MemberID)
        {
            RegisterViewModel registerModel = new RegisterViewModel();
            registerModel.SessionID = SessionID;
            registerModel.MemberID = MemberID;
            ResultModel result = registerService.DeleteRegister(registerModel);
            return Json(result, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}

/*
 * Serves a public event-registration site: Apply builds the sign-up page for one activity, looked
 * up by its href name, and Register handles the posted form. Apply fills ViewBag with activity
 * text, image URLs and, for a signed-in member, contact details, then passes the activity's
 * sessions to the view. Register checks the form and the login, then checks the session's
 * registration window and capacity before creating a Register record with its identity and
 * information-source mappings. It can then email a confirmation. All four service objects are
 * created in the constructor and shared by both actions.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Web.Mvc;
using Activity.Models;
using Activity.Service;
using ActivityManage.Helper;
using ActivityModel.Activity;
using ActivityModel.Base;
using ActivityModel.Enum;
using ActivityService;
using Elmah;
using EventRegister1.Utility;
using MemberService = Activity.Service.MemberService;

namespace EventRegister1.Controllers
{
    public class HomeController : Controller
    {
        private ActivityService.ActivityService activityservice;

        private SessionService sessionService;

        private RegisterService registerService;

        private MemberService memberservice;

        /// <summary>
        /// MVC builds a new controller for each request, so these service instances last only for
        /// that request.
        /// </summary>
        public HomeController()
        {
            activityservice = new ActivityService.ActivityService();
            sessionService = new SessionService();
            registerService = new RegisterService();
            memberservice = new MemberService();
        }
        public ActionResult Index()
        {
            return View();
        }


        /// <summary>
        /// The view always receives a list: it stays empty when no activity matches id, and the
        /// activity ViewBag entries are then left unset.
        /// </summary>
        public ActionResult Apply(string id)
        {
            var loginuser = MemberHelper.GetMember();
            var SessionList = new List<SessionViewModel>();
            ViewBag.IsLogin = false;
            var vm = activityservice.GetActivities(new ActivityFilter { ActivityHrefName = id }).FirstOrDefault();
            // An ActivityID of 0 is treated the same as no match.
            if (vm != null && vm.ActivityID != 0)
            {
                var ActivityImageModel = vm.ActivityImageMappings.Where(x => x.ImageUseType == (int)ImageUseType.ListPage).FirstOrDefault();
                var BackgroungImageModel = vm.ActivityImageMappings.Where(x => x.ImageUseType == (int)ImageUseType.DetalPage).FirstOrDefault();

                SessionList = sessionService.GetSessions(new SessionFilter { ActivityID = vm.ActivityID });
                ViewBag.ActivityName = vm.ActivityName;
                ViewBag.ActivityContentText = vm.Description;
                ViewBag.ActivityHrefName = vm.ActivityHrefName;
                ViewBag.Organizer = vm.Organizer;

                // An image URL is the ImageUrl app setting plus the image's field name plus its
                // extension. The ListPage image goes to ImgUrl and the DetalPage image to
                // SmallImgUrl. A missing image gives an empty string.
                ViewBag.ImgUrl = ActivityImageModel != null ?
                                ConfigurationManager.AppSettings["ImageUrl"] + ActivityImageModel.ImageFieldName + ActivityImageModel.Extension
                                    : "";
                ViewBag.SmallImgUrl = BackgroungImageModel != null ?
                                ConfigurationManager.AppSettings["ImageUrl"] + BackgroungImageModel.ImageFieldName + BackgroungImageModel.Extension
                                    : "";
                
            }
            // IsLogin becomes true only when there is a session member and the member service also
            // returns a record for that MemberID.
            if (loginuser != null )
            {
                var memberdata = memberservice.GetMember(loginuser.MemberID);
                if (memberdata != null)
                {
                    ViewBag.IsLogin = true;
                    ViewBag.Name = string.IsNullOrEmpty(loginuser.UserName) ? loginuser.NickName : loginuser.UserName;
                    ViewBag.EMail = loginuser.Email;
                    ViewBag.HomePhone = memberdata.HomePhone;
                    ViewBag.MobilePhone = memberdata.MobilePhone;
                    ViewBag.Address = memberdata.Address;
                }
            }
            return View(SessionList);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Register(FormCollection collection)
        {
            PostResult result = new PostResult();
            // Convert.ToInt32 turns a missing field (null) into 0, so an absent session choice is
            // caught by the next check. Non-numeric text throws instead.
            int SessionID = Convert.ToInt32(collection["rbListSession"]);

            if (SessionID == 0) return Json(new { success = false, extra = "請選擇場次" }, JsonRequestBehavior.AllowGet);

            if (string.IsNullOrEmpty(collection["Capacity"])) {
                return Json(new { success = false, extra = "請選擇身份" }, JsonRequestBehavior.AllowGet);
            }

            if (string.IsNullOrEmpty(collection["Source"]))
            {
                return Json(new { success = false, extra = "請選擇消息來源" }, JsonRequestBehavior.AllowGet);
            }

            var loginuser = MemberHelper.GetMember();
            // The reply text nologin marks a missing login, whether the session has no member or
            // the member lookup finds nothing.
            if (loginuser == null) return Json(new { success = false, extra = "nologin" }, JsonRequestBehavior.AllowGet);
            var memberdata = memberservice.GetMember(loginuser.MemberID);
            if (memberdata == null) return Json(new { success = false, extra = "nologin" }, JsonRequestBehavior.AllowGet);

            // Name, email and phone are added to the posted collection from the member profile, so
            // the profile supplies these values instead of the browser.
            collection.Add("Name", string.IsNullOrEmpty(loginuser.UserName) ? loginuser.NickName : loginuser.UserName);
            collection.Add("EMail", loginuser.Email);
            collection.Add("MobilePhone", memberdata.HomePhone);
            var sml = sessionService.GetSessions(new SessionFilter { SessionID = SessionID }).FirstOrDefault();
            // Both window checks write to the same Message. Any non-empty Message stops the
            // registration below.
            if (DateTime.Now < sml.RegStartDate)
            {
                result.Message = "尚未開始報名";
            }

            // Adding one day keeps registration open for 24 hours past RegEndDate. For example, an
            // end date at midnight accepts entries until the next midnight.
            if (DateTime.Now > sml.RegEndDate.AddDays(1))
            {
                result.Message = "報名已截止";
            }

            if (string.IsNullOrEmpty(result.Message))
            {
                // The session counts as full when one more entry would exceed Limit. With Limit
                // 50, Applications 49 passes (50 is not over 50), but Applications 50 is rejected.
                if (sml.Applications + 1> sml.Limit) result.Message = "已額滿";
                else
                {
                    Register data = new Register();
                    data.RegNO = "";
                    data.SessionID = SessionID;
                    data.CreateDate = DateTime.Now;
                    data.IP = Request.UserHostAddress;
                    data.MemberID = loginuser.MemberID;
                    data.IsDelete = false;
                    // A missing count becomes 0 through Convert.ToInt32.
                    data.AdultCount = Convert.ToInt32(collection["AdultCount"]);
                    data.ChildCount = Convert.ToInt32(collection["ChildCount"]);
                    // Capacity holds comma-joined checkbox values. For example, "1,3" becomes two
                    // mappings with Identity 1 and 3. Split always returns at least one element,
                    // so this branch always runs here.
                    string[] Identity = collection["Capacity"].Split(',');
                    if (Identity.Length > 0)
                    {
                        List<RegisterIdentityMapping> li = new List<RegisterIdentityMapping>();
                        foreach (var i in Identity)
                        {
                            RegisterIdentityMapping model = new RegisterIdentityMapping
                            {
                                Identity = Convert.ToInt32(i),
                            };
                            li.Add(model);
                        }
                        data.RegisterIdentityMapping = li;
                    }

                    string[] Source = collection["Source"].Split(',');
                    if (Source.Length > 0)
                    {
                        List<RegisterSourceOfInformationMapping> li = new List<RegisterSourceOfInformationMapping>();
                        foreach (var i in Source)
                        {
                            // Only the Other source carries the free-text OtherSource field. Every
                            // other source stores just its number.
                            if (Convert.ToInt32(i) != (int)InformationEnum.Other)
                            {
                                RegisterSourceOfInformationMapping model = new RegisterSourceOfInformationMapping
                                {
                                    Information = Convert.ToInt32(i),
                                };
                                li.Add(model);
                            }
                            else {
                                RegisterSourceOfInformationMapping model = new RegisterSourceOfInformationMapping
                                {
                                    Information = Convert.ToInt32(i),
                                    OthrtInformation= collection["OtherSource"],
                                };
                                li.Add(model);
                            }
                        }
                        data.RegisterSourceOfInformationMapping = li;
                    }


                    // RegNO was set to empty above. The value shown to the user is read back from
                    // this same object after CreateRegister returns.
                    ResultModel r = registerService.CreateRegister(data);

                    if (!r.IsSuccessful)
                    {
                        result.Message = r.ResultMessage;
                    }
                    else
                    {
                        result.Message = data.RegNO;

                        // Mail is sent only when the session enables it. MailContent is a format
                        // string: {0} receives the member's UserName (or NickName if UserName is
                        // empty) and {1} the registration number.
                        if (sml.IsSendMail == true)
                        {
                            try
                            {
                                MailData sendmail = new MailData();
                                sendmail.Subject = sml.MailSubject;
                                sendmail.Content = string.Format(sml.MailContent, (string.IsNullOrEmpty(loginuser.UserName) ? loginuser.NickName : loginuser.UserName), data.RegNO);
                                MailHelper.SendMail(sendmail, ConfigurationManager.AppSettings["MailHost"], ConfigurationManager.AppSettings["MailFrom"], loginuser.Email);
                            }
                            catch (Exception eex)
                            {
                                ErrorLog.GetDefault(HttpContext.ApplicationInstance.Context).Log(new Error(eex));
                            }
                        }
                        result.Status = true;
                        result.Message = data.RegNO;
                    }
                }

            }

            // On the success path Status is true and Message holds the registration number. On
            // every other path Status keeps its default and Message holds the reason.
            return Json(result);
        }
    }
}

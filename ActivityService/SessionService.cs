/*
 * Reads, edits, creates and soft-deletes session rows through a fresh ActivityContext opened for
 * each call. Deleted rows stay in the table with IsDelete set, and the read and delete paths
 * filter on that flag. The write methods report outcome through a ResultModel. They catch only
 * entity validation failures, flattening them into one message. Other exceptions reach the caller.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity.Validation;
using System.Data.Entity;
using ActivityModel.Activity;
using ActivityModel.Base;

namespace ActivityService
{
    /// <summary>
    /// Keeps no state between calls, so each method stands alone and may be called in any order.
    /// </summary>
    public class SessionService
    {
        /// <summary>
        /// 取得場次
        /// </summary>
        public List<SessionViewModel> GetSessions(SessionFilter filter)
        {
            var sessions = new List<SessionViewModel>();

            using (var db = new ActivityContext())
            {
                // Rows flagged IsDelete are never returned, whatever the filter holds.
                var query = db.Session.Where(x => x.IsDelete == false);

                if(filter.ActivityID != 0) //活動ID沒帶時取全部場次
                {
                    query = query.Where(x => x.ActivityID == filter.ActivityID);
                }
                // A value of 0 in either filter field means "no restriction"; when both are set
                // they combine, so ActivityID 5 with SessionID 12 returns session 12 only if it
                // belongs to activity 5.
                if(filter.SessionID != 0)
                {
                    query = query.Where(x => x.SessionID == filter.SessionID);
                }


                // The projection is translated and run in the database, and ToList runs it before
                // the context is disposed. No match yields an empty list, not null.
                sessions = query.Select(item => new SessionViewModel
                {
                    SessionID = item.SessionID,
                    ActivityID = item.ActivityID,
                    SessionName = item.SessionName,
                    Time = item.Time,
                    Place = item.Place,
                    CheckInTimeText = item.CheckInTimeText,
                    Lecturer = item.Lecturer,
                    Description = item.Description,
                    RegStartDate = item.RegStartDate,
                    RegEndDate =item.RegEndDate,
                    IsSendMail = item.IsSendMail,
                    MailSubject = item.MailSubject,
                    MailContent = item.MailContent,
                    IsDelete = item.IsDelete,
                    IsShow = item.IsShow,
                    Applications = item.Applications,
                    Limit = item.Limit
                }).ToList();
            }
            return sessions;
        }

        /// <summary>
        /// 編輯場次
        /// </summary>
        public ResultModel EditSession(List<SessionViewModel> sessionViewModels)
        {
            var result = new ResultModel();

            try
            {
                using (var db = new ActivityContext())
                {
                    // An empty list skips SaveChanges and returns the result as constructed.
                    if (sessionViewModels.Count > 0)
                    {

                        foreach (var sessionViewModel in sessionViewModels)
                        {
                            //檢查是否有找到要更新的場次
                            var sessionEdit = db.Session.Where(x => x.SessionID == sessionViewModel.SessionID).FirstOrDefault();
                            // This lookup has no IsDelete condition, so soft-deleted sessions can
                            // also be edited.
                            if (sessionEdit == null)
                            {
                                result.IsSuccessful = false;
                                result.ResultMessage = "資料庫找不到要更新的場次";
                                // Returning here leaves the context unsaved, so edits applied to
                                // earlier items in the same list are dropped as well.
                                return result;
                            }

                            // SessionID and ActivityID are not copied, so a session cannot be
                            // moved to another activity through this method.
                            sessionEdit.SessionName = sessionViewModel.SessionName;
                            sessionEdit.Time = sessionViewModel.Time;
                            sessionEdit.Place = sessionViewModel.Place;
                            sessionEdit.CheckInTimeText = sessionViewModel.CheckInTimeText;
                            sessionEdit.Lecturer = sessionViewModel.Lecturer;
                            sessionEdit.Description = sessionViewModel.Description;
                            sessionEdit.RegStartDate = sessionViewModel.RegStartDate;
                            sessionEdit.RegEndDate = sessionViewModel.RegEndDate;
                            sessionEdit.IsSendMail = sessionViewModel.IsSendMail;
                            sessionEdit.MailSubject = sessionViewModel.MailSubject;
                            sessionEdit.MailContent = sessionViewModel.MailContent;
                            // Because IsDelete is overwritten from the input, an edit can restore
                            // a soft-deleted session or delete one.
                            sessionEdit.IsDelete = sessionViewModel.IsDelete;
                            sessionEdit.IsShow = sessionViewModel.IsShow;
                            sessionEdit.Applications = sessionViewModel.Applications;
                            sessionEdit.Limit = sessionViewModel.Limit;
                        }

                        // One save covers every item in the list, after all of them were found.
                        db.SaveChanges();
                    }
                }

            }
            catch (DbEntityValidationException ex)
            {
                // Every validation error of every failing entity is gathered; errors "A" and "B"
                // become "A; B" after the join below.
                var errorMessages = ex.EntityValidationErrors
                    .SelectMany(x => x.ValidationErrors)
                    .Select(x => x.ErrorMessage);
                var fullErrorMessage = string.Join("; ", errorMessages);
                result.ResultMessage = ex.Message + "errors are: " + fullErrorMessage;
                result.IsSuccessful = false;
            }

            // On success the result is returned as constructed, with nothing set here.
            return result;
        }

        //新增場次
        public ResultModel CreateSession(Session session)
        {
            var result = new ResultModel();

            try
            {
                using (var db = new ActivityContext())
                {
                    // The passed entity itself is attached and inserted, so after saving it
                    // belongs to a context that is already disposed.
                    db.Session.Add(session);
                    db.SaveChanges();
                }
            }
            catch (DbEntityValidationException ex)
            {
                var errorMessages = ex.EntityValidationErrors
                    .SelectMany(x => x.ValidationErrors)
                    .Select(x => x.ErrorMessage);
                var fullErrorMessage = string.Join("; ", errorMessages);
                result.ResultMessage = ex.Message + "errors are: " + fullErrorMessage;
                result.IsSuccessful = false;
            }

            // Only validation failures set IsSuccessful to false; other database exceptions
            // propagate.
            return result;
        }

        //刪除場次
        /// <summary>
        /// soft delete
        /// </summary>
        public ResultModel DeleteSession(SessionFilter filter)
        {
            var result = new ResultModel();

            try
            {
                using (var db = new ActivityContext())
                {

                    // Requiring IsDelete == false makes a second delete of the same session report
                    // "not found" instead of succeeding again.
                    var sessionToDelete = db.Session.Where(x => x.SessionID == filter.SessionID && x.IsDelete == false).FirstOrDefault();

                    if (sessionToDelete == null)
                    {
                        result.IsSuccessful = false;
                        result.ResultMessage = "查詢不到要刪除的場次";
                        return result;
                    }

                    // The row is kept and only flagged, so GetSessions stops returning it while
                    // EditSession can still reach it.
                    sessionToDelete.IsDelete = true;
                    db.SaveChanges();
                }

            }
            catch (DbEntityValidationException ex)
            {
                // Same error flattening as in EditSession.
                var errorMessages = ex.EntityValidationErrors
                    .SelectMany(x => x.ValidationErrors)
                    .Select(x => x.ErrorMessage);
                var fullErrorMessage = string.Join("; ", errorMessages);
                result.ResultMessage = ex.Message + "errors are: " + fullErrorMessage;
                result.IsSuccessful = false;
            }
            return result;
        }

    }
}

/*
 * Registration records for activity sessions are read and changed through Entity Framework, and
 * each session's Applications counter is kept in step with the non-deleted Register rows that
 * point at it. Every method opens its own ActivityContext, so no tracked state is shared between
 * calls. The write methods report the outcome in a ResultModel rather than by throwing. On any
 * early failure they jump to End before SaveChanges, so none of the edits made to tracked entities
 * up to that point are written.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System.Linq;
using ActivityModel.Activity;
using ActivityModel.Base;

namespace ActivityService
{
  /// <summary>
  /// Stateless apart from its methods; the read path returns view models, and the write paths
  /// adjust both Register and Session in the same SaveChanges call.
  /// </summary>
  public  class RegisterService
    {
        //撈一批
        public List<RegisterViewModel> GetRegisters(RegisterFilter filter)
        {
            List<RegisterViewModel> rtn;

            using (var context = new ActivityContext())
            {
                // Soft-deleted registrations are always excluded, even when a specific RegID is
                // requested.
                var query = context.Register.Where(x => !x.IsDelete);

                // A zero in RegID or SessionID means that filter is not applied, so an empty
                // filter returns every non-deleted registration.
                if (filter.RegID != 0)
                {
                    query = query.Where(x => x.RegID == filter.RegID);
                }
                if (filter.SessionID != 0)
                {
                    query = query.Where(x => x.SessionID == filter.SessionID);
                }
                // These sets are referenced inside the projection, so the mapping rows are matched
                // by RegID as part of the query that ToList executes.
                var registerIdentityMappingQuery = context.RegisterIdentityMapping;
                var registerSourceOfInformationMappingQuery = context.RegisterSourceOfInformationMapping;
                rtn = query.Select(item => new RegisterViewModel()
                {
                    RegID = item.RegID,
                    RegNO = item.RegNO,
                    SessionID = item.SessionID,
                    MemberID = item.MemberID,
                    IP = item.IP,
                    IsDelete = item.IsDelete,
                    CreateDate = item.CreateDate,
                    IsCheckIn = item.IsCheckIn,
                    AdultCount = item.AdultCount,
                    ChildCount = item.ChildCount,
                    RegisterIdentityMappings = registerIdentityMappingQuery.Where(registerIdentityMapping => registerIdentityMapping.RegID == item.RegID).Select(registerIdentityMapping => new RegisterIdentityMappingViewModel()
                    {
                        RegisterIdentityMappingSN = registerIdentityMapping.RegisterIdentityMappingSN,
                        RegID = registerIdentityMapping.RegID,
                        Identity = registerIdentityMapping.Identity
                    }).ToList(),
                    RegisterSourceOfInformationMappings = registerSourceOfInformationMappingQuery.Where(registerSourceOfInformationMapping => registerSourceOfInformationMapping.RegID == item.RegID).Select(registerSourceOfInformationMapping => new RegisterSourceOfInformationMappingViewModel()
                    {
                        RegisterSourceOfInformationMappingSN = registerSourceOfInformationMapping.RegisterSourceOfInformationMappingSN,
                        RegID = registerSourceOfInformationMapping.RegID,
                        Information = registerSourceOfInformationMapping.Information,
                        OthrtInformation = registerSourceOfInformationMapping.OthrtInformation
                    }).ToList(),
                }).ToList();
            }

            return rtn;
        }

        /// <summary>
        /// 後台修改報名資訊
        /// </summary>
        public ResultModel EditRegisterSession(RegisterFilter filter, RegisterViewModel registerViewModel)
        {
            ResultModel resultModel = new ResultModel();

            try
            {
                using (var context = new ActivityContext())
                {
                    // The original registration is found by the old session from the filter plus
                    // the member from the view model, not by RegID.
                    var oldRegister = context.Register.Where(x => x.SessionID == filter.SessionID && x.MemberID == registerViewModel.MemberID && !x.IsDelete).FirstOrDefault();

                    if (oldRegister == null)
                    {
                        resultModel.IsSuccessful = false;
                        resultModel.ResultMessage = "查詢不到原本場次報名資訊";
                        goto End;
                    }

                    // If the target session equals the old one, this finds oldRegister itself and
                    // the move is refused as a duplicate.
                    var query = context.Register.Where(x=>x.SessionID == registerViewModel.SessionID&& !x.IsDelete);
                    var queryCheck = query.Where(x => x.MemberID == oldRegister.MemberID).FirstOrDefault() ;
                    if (queryCheck!=null)
                    {
                        resultModel.IsSuccessful = false;
                        resultModel.ResultMessage = "使用者已經報名過要更換的場次";
                        goto End;
                    }
                    // This change is only tracked; it is discarded if a later lookup fails and
                    // jumps to End.
                    oldRegister.SessionID = registerViewModel.SessionID;

                    var oldSession = context.Session.Where(x => x.SessionID == filter.SessionID && !x.IsDelete).FirstOrDefault();

                    if (oldSession == null)
                    {
                        resultModel.IsSuccessful = false;
                        resultModel.ResultMessage = "查詢不到原本場次資訊";
                        goto End;
                    }

                    // The old counter is decremented before the new session is validated, but the
                    // early exit below skips SaveChanges, so the decrement is never saved in that
                    // case.
                    oldSession.Applications = oldSession.Applications - 1;

                    var newSession = context.Session.Where(x => x.SessionID == registerViewModel.SessionID && !x.IsDelete).FirstOrDefault();
                    if (newSession == null)
                    {
                        resultModel.IsSuccessful = false;
                        resultModel.ResultMessage = "查詢不到要變更場次的資訊";
                        goto End;
                    }

                    newSession.Applications = newSession.Applications + 1;

                    // The session move and both counter changes are written together in this one
                    // call.
                    context.SaveChanges();

                }
            }
            catch (DbEntityValidationException ex)
            {
                // Only validation failures are turned into a message, joined with "; ". Other
                // exceptions propagate to the caller.
                var errorMessages = ex.EntityValidationErrors.SelectMany(x => x.ValidationErrors).Select(x => x.ErrorMessage);
                var fullErrorMessage = string.Join("; ", errorMessages);
                resultModel.ResultMessage = ex.Message + "errors are: " + fullErrorMessage;
                resultModel.IsSuccessful = false;
            }

        End:
            return resultModel;
        }



        /// <summary>
        /// 後台報名取消
        /// </summary>
        public ResultModel DeleteRegister(RegisterViewModel registerViewModel)
        {
            ResultModel resultModel = new ResultModel();
            try
            {
                using (var context = new ActivityContext())
                {
                    // Matched by session and member among non-deleted rows; a member already
                    // cancelled for this session is reported as not found.
                    var register = context.Register.Where(x => x.SessionID == registerViewModel.SessionID && x.MemberID == registerViewModel.MemberID && !x.IsDelete).FirstOrDefault();

                    if (register == null)
                    {
                        resultModel.IsSuccessful = false;
                        resultModel.ResultMessage = "找不到報名人的資訊";
                        goto End;
                    }

                    // Cancellation is a soft delete, so the row stays and still counts toward
                    // later RegNO numbering in CreateRegister.
                    register.IsDelete = true;

                    var session = context.Session.Where(x => x.SessionID == registerViewModel.SessionID && !x.IsDelete).FirstOrDefault();

                    if (session == null)
                    {
                        resultModel.IsSuccessful = false;
                        resultModel.ResultMessage = "找不到場次資訊";
                        goto End;

                    }

                    // The counter is reduced only when the session still exists; otherwise nothing
                    // is saved, including the IsDelete flag.
                    session.Applications -= 1;

                    context.SaveChanges();

                }
            }
            catch (DbEntityValidationException ex)
            {
                var errorMessages = ex.EntityValidationErrors.SelectMany(x => x.ValidationErrors).Select(x => x.ErrorMessage);
                var fullErrorMessage = string.Join("; ", errorMessages);
                resultModel.ResultMessage = ex.Message + "errors are: " + fullErrorMessage;
                resultModel.IsSuccessful = false;
            }


        End:
            return resultModel;
        }


        // 創建一個報名者
        public ResultModel CreateRegister(Register register)
        {
            ResultModel resultModel = new ResultModel();

            try
            {
                // The duplicate check, the counter update and the insert run in one serializable
                // transaction. If the code leaves early, the transaction is disposed without
                // Commit, so nothing is committed.
                using (var context = new ActivityContext())
                using (var transaction = context.Database.BeginTransaction(IsolationLevel.Serializable))
                {
                    //新增登記資料
                    var checkRegister = context.Register.Where(x => x.MemberID == register.MemberID && x.SessionID == register.SessionID && !x.IsDelete).FirstOrDefault();

                    // A member may hold only one non-deleted registration per session.
                    if (checkRegister != null)
                    {
                        resultModel.IsSuccessful = false;
                        resultModel.ResultMessage = "您已報名過本場次，謝謝您的支持。";
                        goto End;
                    }

                    // The new entity is only marked Added here; it is not yet in the database when
                    // the count below runs.
                    context.Register.Add(register);

                    //更改場次報名人數
                    var session = context.Session.Where(x => x.SessionID == register.SessionID && !x.IsDelete).FirstOrDefault();

                    if (session == null)
                    {
                        resultModel.IsSuccessful = false;
                        resultModel.ResultMessage = "報名活動場次已刪除";
                        goto End;
                    }

                    session.Applications = session.Applications + 1;

                    // The count covers every saved row for the session, deleted ones included, and
                    // excludes the pending new entity. So 12 existing rows for session 7 give
                    // RegNO "007-00013".
                    int number = context.Register.Where(o => o.SessionID == register.SessionID).Count();
                    // SessionID is zero-padded to three digits and the sequence to five, for
                    // example 7 and 13 become "007" and "00013".
                    register.RegNO = register.SessionID.ToString("000") + "-" + (number + 1).ToString("00000");


                    context.SaveChanges();
                    // Commit comes after SaveChanges, so the register row, its RegNO and the
                    // counter change become visible together.
                    transaction.Commit();

                }
            }
            catch (DbEntityValidationException)
            {
                // Validation details are not passed on; the caller receives only a fixed message.
                resultModel.ResultMessage = "系統發生錯誤，請聯絡信誼客服";
                resultModel.IsSuccessful = false;
            }

        End:
            return resultModel;
        }

        /// <summary>
        /// Same flow as CreateRegister, but it also enforces the session's registration window,
        /// leaves RegNO unset and catches every exception type.
        /// </summary>
        public ResultModel CreateGather(Register register)
        {
            ResultModel resultModel = new ResultModel();
            try
            {
                using (var context = new ActivityContext())
                using (var transaction = context.Database.BeginTransaction(IsolationLevel.Serializable))
                {

                    //新增登記資料
                    var checkRegister = context.Register.Where(x => x.SessionID == register.SessionID && x.MemberID == register.MemberID && !x.IsDelete).FirstOrDefault();

                    if (checkRegister != null)
                    {
                        resultModel.IsSuccessful = false;
                        resultModel.ResultMessage = "已參加過活動";
                        goto End;
                    }

                    context.Register.Add(register);

                    //更改場次報名人數
                    var session = context.Session.Where(x => x.SessionID == register.SessionID && !x.IsDelete).FirstOrDefault();

                    if(session == null)
                    {
                        resultModel.IsSuccessful = false;
                        resultModel.ResultMessage = "該活動查詢不到";
                        goto End;
                    }

                    // Both bounds are compared with the server's local time. A session whose
                    // RegStartDate is exactly now is accepted, and so is one whose RegEndDate is
                    // exactly now.
                    if (session.RegStartDate > DateTime.Now)
                    {
                        resultModel.IsSuccessful = false;
                        resultModel.ResultMessage = "活動尚未開始報名";
                        goto End;
                    }

                    if (session.RegEndDate < DateTime.Now)
                    {
                        resultModel.IsSuccessful = false;
                        resultModel.ResultMessage = "活動已結束報名";
                        goto End;
                    }

                    // The counter is raised only after the session exists and the window checks
                    // pass. The Register entity was already added, but it is dropped because these
                    // exits skip SaveChanges.
                    session.Applications = session.Applications + 1;

                    context.SaveChanges();
                    transaction.Commit();
                }
            }
            catch (Exception)
            {
                // Any failure, including database or concurrency errors from SaveChanges, is
                // reported with the same fixed message.
                resultModel.IsSuccessful = false;
                resultModel.ResultMessage = "系統發生錯誤，請聯絡信誼客服";
                goto End;
            }

        End:
            return resultModel;
        }
    }
}

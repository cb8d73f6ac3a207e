/*
 * Registers the logged-in member for a session through a POST endpoint. It reads the current
 * member, builds a Register record from the posted session ID and request details, passes it to
 * RegisterService.CreateGather and returns that service's result as JSON.
 */
using System;
using System.Web;
using System.Web.Mvc;
using ActivityModel.Activity;
using ActivityModel.Base;
using ActivityService;

using Activity.Service;
using Activity.Models;

namespace Reading_Play_Lecture_2016.Controllers
{
    public class APIController : Controller
    {
        private RegisterService registerService = new RegisterService();

        [HttpPost]
        public JsonResult CreateGather(RegisterViewModel registerViewModel)
        {
            ResultModel result = new ResultModel();
            var loginuser = MemberHelper.GetMember();
            // With no logged-in member, it returns a failed result with the message "nologin"
            // before any record is built.
            if (loginuser == null) return Json(new ResultModel { IsSuccessful = false, ResultMessage = "nologin" }, JsonRequestBehavior.AllowGet);
            Register register = new Register();
            // RegNO is the session ID as text, so it always equals SessionID.
            register.RegNO = registerViewModel.SessionID.ToString();
            register.SessionID = registerViewModel.SessionID;
            register.MemberID = loginuser.MemberID;
            register.IP = Request.UserHostAddress;
            register.IsDelete = false;
            register.CreateDate = DateTime.Now;
            register.IsCheckIn = false;
            register.AdultCount = 0;
            register.ChildCount = 0;

            result = registerService.CreateGather(register);
            return Json(result, JsonRequestBehavior.AllowGet);
        }
    }
}

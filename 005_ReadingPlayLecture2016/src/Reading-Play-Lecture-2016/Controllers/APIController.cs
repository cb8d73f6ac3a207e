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

        public JsonResult CreateGather(RegisterViewModel registerViewModel)
        {
            ResultModel result = new ResultModel();
            Register register = new Register();
            register.RegNO = registerViewModel.SessionID.ToString();
            register.SessionID = registerViewModel.SessionID;
            register.MemberID = registerViewModel.MemberID;
            register.IP = registerViewModel.IP;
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

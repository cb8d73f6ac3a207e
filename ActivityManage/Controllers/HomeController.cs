/*
 * Serves a page that requires an authenticated user and a login endpoint that answers with JSON. A
 * posted login is checked with ADHelper.AdLoginReturnUser. On success, a forms-authentication
 * ticket is encrypted into the forms cookie, and the client is given a return URL.
 */
using ActivityManage.Models;
using ActivityModel.Base;
using JalveRen;
using JalveRen.Employee;
using JalveRen.Models;
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;

namespace ActivityManage.Controllers
{
    public class HomeController : Controller
    {
        [Authorize]
        public ActionResult Index()
        {
            return View();
        }
        public ActionResult Login()
        {
            return View();
        }
        [HttpPost]
        public JsonResult Login(LoginUser LoginUser)
        {
            ResultModel Result = new ResultModel();
            Result.IsSuccessful = true;

            // An invalid model skips the user lookup and returns failure with no message.
            if (!ModelState.IsValid)
                Result.IsSuccessful = false;

            if (Result.IsSuccessful)
            {
                var adUser = ADHelper.AdLoginReturnUser(LoginUser.AdName, LoginUser.Password);
                // A UserID of 0 is treated as a failed login.
                if (adUser.UserID != 0)
                {
                    // The ticket's name is the user ID and its user data is the real name. It is
                    // not persistent and lapses two hours after issue.
                    var Ticket = new FormsAuthenticationTicket(
                        1,
                        adUser.UserID.ToString(),
                        DateTime.Now,
                        DateTime.Now.AddHours(2),
                        false,
                        adUser.UserRealName,
                        FormsAuthentication.FormsCookiePath
                    );
                    var ticketEncrypt = FormsAuthentication.Encrypt(Ticket);
                    // The cookie itself lives 24 hours, longer than the ticket it carries.
                    Response.Cookies.Add(new HttpCookie(FormsAuthentication.FormsCookieName, ticketEncrypt)
                    {
                        Expires = DateTime.Now.AddHours(24),
                    });

                    Result.ReturnUrl = "/Home/Index";
                }
                else
                {
                    Result.ResultMessage = "帳號或密碼錯誤";
                    Result.IsSuccessful = false;
                }
            }
            return Json(Result);
        }
    }
}

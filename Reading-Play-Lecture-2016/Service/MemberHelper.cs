/*
 * Reads the current member and handles logout through the JalveRen member library. GetMember needs
 * an HTTP context and the EncryptPwd app setting, and it copies the library's member into a
 * WebMember or returns null. Logout reads the profile cookie and expires it only when its sem
 * field decodes to a non-empty value. GetCookie splits the cookie on '&' and strips each field's
 * fixed-length key before decrypting the rest.
 */
using JalveRen.Member;
using System;
using System.Web;
using System.Configuration;
namespace Activity.Service
{
    public class MemberHelper
    {
        /// <summary>
        /// 取得目前登入會員
        /// </summary>
        /// <returns></returns>
        public static WebMember GetMember()
        {
            var context = HttpContext.Current;
            if (context != null)
            {
                // If the EncryptPwd setting is missing, ToString() throws, so the setting is
                // required whenever a request context exists.
                var member = JalveRen.Member.MemberHelper.GetMember(ConfigurationManager.AppSettings["EncryptPwd"].ToString());
                if (member != null)
                {
                    return new WebMember { 
                    UserName = member.UserName,
                    NickName = member.NickName,
                    Account = member.Account,
                    Email = member.Email,
                    MemberID = member.MemberID
                    };
                }
            }
            // Null means there is no request context or no logged-in member, and CreateGather
            // treats it as "nologin".
            return null;
        }

        /// <summary>
        /// 登出
        /// </summary>
        public static void Logout()
        {
            var context = HttpContext.Current;

            if (context != null)
            {
                HttpCookie myCookie = context.Request.Cookies["profile"];

                var sem = GetCookie("sem", myCookie);
                if (sem != "")
                {
                    myCookie.HttpOnly = true;
                    // A past expiry makes the browser delete the cookie. The domain is set so that
                    // it matches the cookie being replaced.
                    myCookie.Expires = DateTime.Now.AddYears(-1);
                    myCookie.Domain = ".obrivel.com.tw";
                    context.Response.SetCookie(myCookie);
                }
            }

        }

        /// <summary>
        /// 取得cookie
        /// </summary>
        /// <param name="name"></param>
        /// <param name="myCookie"></param>
        /// <returns></returns>
        private static string GetCookie(string name, HttpCookie myCookie)
        {

            if (myCookie == null) { return ""; }
            string result = string.Empty;
            // Fields come in a fixed order: uid, mid, uname, unick, em, then an optional sem. Each
            // Substring skips the key and '='; for example, "uid=abc" becomes "abc" after
            // Substring(4).
            string[] strAry = myCookie.Value.Split('&');

            switch (name)
            {
                case "uid":
                    result = strAry[0].Substring(4);
                    break;
                case "mid":
                    result = strAry[1].Substring(4);
                    break;
                case "uname":
                    result = strAry[2].Substring(6);
                    break;
                case "unick":
                    result = strAry[3].Substring(6);
                    break;
                case "em":
                    result = strAry[4].Substring(3);
                    break;
                case "sem":
                    // Because sem is optional, with five or fewer fields the raw value stays
                    // empty.
                    if (strAry.Length > 5)
                        result = strAry[5].Substring(4);
                    break;
            }

            // The second item of the Decrypt tuple is used as the plain value.
            result = JalveRen.String.NorviNoEncryptor.Decrypt(result, ConfigurationManager.AppSettings["EncryptPwd"]).Item2;


            return result;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Web;
using JalveRen.String;

namespace JalveRen.Member
{
    public class MemberHelper
    {
        /// <summary>
        /// 取得會員網站登入的會員 ("profile" cookie: uid=…&amp;mid=…&amp;uname=…&amp;unick=…&amp;em=…&amp;sem=…, 各值以 NorviNoEncryptor 加密)
        /// </summary>
        /// <param name="encryptPwd">解密密碼</param>
        /// <returns>沒有登入時為 null</returns>
        public static WebMember GetMember(string encryptPwd)
        {
            var context = HttpContext.Current;
            // Outside a request there is no HttpContext, so the caller gets null as for a
            // signed-out visitor.
            HttpCookie cookie = context == null ? null : context.Request.Cookies["profile"];
            if (cookie == null || string.IsNullOrEmpty(cookie.Value))
                return null;

            var values = new Dictionary<string, string>();
            foreach (var pair in cookie.Value.Split('&'))
            {
                int index = pair.IndexOf('=');
                // Pairs without '=' or with an empty name are skipped. Only the first '=' splits,
                // so the Base64 '=' padding stays in the value.
                if (index <= 0)
                    continue;
                var decrypted = NorviNoEncryptor.Decrypt(pair.Substring(index + 1), encryptPwd);
                // A value that fails to decrypt is stored as null, not as the error text Decrypt
                // returns. A repeated name keeps its last value.
                values[pair.Substring(0, index)] = decrypted.Item1 ? decrypted.Item2 : null;
            }

            int memberID;
            string mid;
            // Only mid is required; the other fields may end up null.
            if (!values.TryGetValue("mid", out mid) || !int.TryParse(mid, out memberID))
                return null;

            string account, userName, nickName, email;
            values.TryGetValue("uid", out account);
            values.TryGetValue("uname", out userName);
            values.TryGetValue("unick", out nickName);
            values.TryGetValue("em", out email);
            return new WebMember { MemberID = memberID, Account = account, UserName = userName, NickName = nickName, Email = email };
        }
    }
}

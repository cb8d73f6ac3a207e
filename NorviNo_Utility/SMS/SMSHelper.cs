using System;
using System.Net;
using System.Text;
using System.Web;
using System.Collections.Specialized;

namespace JalveRen.SMS
{
    public class SMSHelper
    {
        /// <summary>
        /// SMS 簡訊傳送
        /// </summary>
        /// <param name="phone">行動電話</param>
        /// <param name="message">傳送訊息</param>
        /// <param name="categoryid">分類代號(依各專案)</param>
        /// <returns>
        /// True : 傳送成功 </br>
        /// False : 傳送失敗
        /// </returns>
        public static bool Send(string phone, string message, int categoryid)
        {
            // All three short overloads post to the same fixed AddMessage endpoint. This one and
            // the frominfo overload always send direct.
            return Send("http://services.example/sms/Api/AddMessage", phone, message, "", categoryid, true);
        }

        /// <summary>
        /// SMS 簡訊傳送
        /// </summary>
        /// <param name="phone">行動電話</param>
        /// <param name="message">傳送訊息</param>
        /// <param name="frominfo">來源</param>
        /// <param name="categoryid">分類代號(依各專案)</param>
        /// <returns>
        /// True : 傳送成功 </br>
        /// False : 傳送失敗
        /// </returns>
        public static bool Send(string phone, string message, string frominfo, int categoryid)
        {
            return Send("http://services.example/sms/Api/AddMessage", phone, message, frominfo, categoryid, true);
        }

        /// <summary>
        /// SMS 簡訊傳送
        /// </summary>
        /// <param name="phone">行動電話</param>
        /// <param name="message">傳送訊息</param>
        /// <param name="categoryid">分類代號(依各專案)</param>
        /// <param name="isdirect">簡訊是否為直接發送</param>
        /// <returns>
        /// True : 傳送成功 </br>
        /// False : 傳送失敗
        /// </returns>
        public static bool Send(string phone, string message, int categoryid, bool isdirect)
        {
            return Send("http://services.example/sms/Api/AddMessage", phone, message, "", categoryid, isdirect);
        }

        /// <summary>
        /// SMS 簡訊傳送
        /// </summary>
        /// <param name="url">API 網址</param>
        /// <param name="phone">行動電話</param>
        /// <param name="message">傳送訊息</param>
        /// <param name="frominfo">來源</param>
        /// <param name="categoryid">分類代號(依各專案)</param>
        /// <param name="isdirect">簡訊是否為直接發送</param>
        /// <returns>
        /// True : 傳送成功 </br>
        /// False : 傳送失敗
        /// </returns>
        public static bool Send(string url, string phone, string message, string frominfo, int categoryid, bool isdirect)
        {
            using (WebClient client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                System.Collections.Specialized.NameValueCollection postData =
                new System.Collections.Specialized.NameValueCollection()
                {
                    { "phoneno", phone },
                    { "message", message },
                    { "functionid", categoryid.ToString() },
                    { "frominfo", frominfo ?? "" }
                };

                // When isdirect is false the "direct" field is left out, not sent as "0".
                if (isdirect)
                    postData["direct"] = "1";

                // Posts form-urlencoded fields. A network failure or an HTTP error status throws
                // WebException instead of returning false.
                byte[] responsebytes = client.UploadValues(url, postData);
                string responsebody = System.Text.Encoding.UTF8.GetString(responsebytes);

                // The body is not parsed: any case-sensitive occurrence of "success" counts as
                // sent.
                if (responsebody.Contains("success"))
                    return true;
                return false;
            }
        }
    }
}

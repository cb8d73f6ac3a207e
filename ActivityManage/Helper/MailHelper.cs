using System;
using System.Net.Mail;
using System.Text;
using System.Web;
using ActivityModel.Base;

namespace ActivityManage.Helper
{
    public class MailHelper
    {
        /// <summary>
        /// 報名完成信內容; 寄送時以 string.Format 帶入 {0} 會員姓名, {1} 報名序號
        /// </summary>
        public static string ActivityMailContent(string activityName, string sessionName, string time, string place, string checkInTimeText, string description, string organizer, string imageUrl)
        {
            var body = new StringBuilder();
            body.Append("<html><body>");
            if (!string.IsNullOrEmpty(imageUrl))
                body.AppendFormat("<p><img src=\"{0}\" alt=\"\" /></p>", Escape(imageUrl));
            // {0} and {1} are left in place for the later string.Format.
            body.Append("<p>{0} 您好，感謝您報名「").Append(Escape(activityName)).Append("」，您的報名序號為：{1}</p>");
            body.Append("<table>");
            body.Append("<tr><th>場次</th><td>").Append(Escape(sessionName)).Append("</td></tr>");
            body.Append("<tr><th>時間</th><td>").Append(Escape(time)).Append("</td></tr>");
            body.Append("<tr><th>地點</th><td>").Append(Escape(place)).Append("</td></tr>");
            body.Append("<tr><th>報到時間</th><td>").Append(Escape(checkInTimeText)).Append("</td></tr>");
            body.Append("</table>");
            // The description is not HTML-encoded, so its markup is kept; only its braces are
            // doubled.
            body.Append("<div>").Append((description ?? "").Replace("{", "{{").Replace("}", "}}")).Append("</div>");
            body.Append("<p>主辦單位：").Append(Escape(organizer)).Append("</p>");
            body.Append("</body></html>");
            return body.ToString();
        }

        private static string Escape(string text)
        {
            // Encodes first, then doubles braces. For example, "a{b}" becomes "a{{b}}", which
            // string.Format turns back into "a{b}".
            return HttpUtility.HtmlEncode(text ?? "").Replace("{", "{{").Replace("}", "}}");
        }

        public static bool EmailIsValid(string email)
        {
            if (string.IsNullOrWhiteSpace(email))
                return false;
            try
            {
                return new MailAddress(email).Address == email.Trim();
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// 寄信; host 可寫成 "主機:埠"
        /// </summary>
        public static void SendMail(MailData mailData, string host, string from, string to)
        {
            // "smtp.host:587" gives host smtp.host and port 587; with no port, 25 is used. A
            // non-numeric port makes int.Parse throw.
            var hostAndPort = host.Split(':');
            using (var client = new SmtpClient(hostAndPort[0], hostAndPort.Length > 1 ? int.Parse(hostAndPort[1]) : 25))
            using (var message = new MailMessage(from, to))
            {
                message.Subject = mailData.Subject;
                // UTF-8 keeps Chinese subject and body text intact.
                message.SubjectEncoding = Encoding.UTF8;
                message.Body = mailData.Content;
                message.BodyEncoding = Encoding.UTF8;
                message.IsBodyHtml = true;
                client.Send(message);
            }
        }
    }
}

/*
 * Checks helpers that need no database: NorviNoEncryptor's round trip and its failure result,
 * StringHelper.GetRandomNumber, and SMSHelper.Send. For Send, a local HttpListener plays the
 * gateway, records the posted form and answers with a chosen text.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using JalveRen.SMS;
using JalveRen.String;
using Xunit;

namespace Tests
{
    public class UtilityTests
    {
        [Fact]
        public void EncryptThenDecryptGivesTheTextBack()
        {
            var encrypted = NorviNoEncryptor.Encrypt("報名 ABC 123", "password");
            Assert.NotEqual("報名 ABC 123", encrypted);
            // Decrypt returns a pair: a success flag and the text.
            Assert.Equal(Tuple.Create(true, "報名 ABC 123"), NorviNoEncryptor.Decrypt(encrypted, "password"));
        }

        [Fact]
        public void DecryptOfATextThatIsNotBase64Fails()
        {
            var result = NorviNoEncryptor.Decrypt("not base64!", "password");
            Assert.False(result.Item1);
            // On failure the second item carries a message instead of text.
            Assert.NotEmpty(result.Item2);
        }

        [Fact]
        public void GetRandomNumberGivesThatManyDigits()
        {
            Assert.Matches("^[0-9]{12}$", StringHelper.GetRandomNumber(12));
        }

        [Fact]
        public void SmsSendPostsTheFieldsAndReadsTheGatewaysAnswer()
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:8026/");
            listener.Start();
            try
            {
                NameValueCollection posted = null;
                // The listener side starts first on a task, so Send's single POST is answered
                // while Send waits; Wait makes sure posted is set before it is read.
                Func<string, string, bool> send = (phone, answer) =>
                {
                    var gateway = Task.Run(() =>
                    {
                        var context = listener.GetContext();
                        posted = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
                        var bytes = Encoding.UTF8.GetBytes(answer);
                        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        context.Response.Close();
                    });
                    var sent = SMSHelper.Send("http://127.0.0.1:8026/sms/Api/AddMessage", phone, "活動提醒", "test", 3, true);
                    gateway.Wait();
                    return sent;
                };

                Assert.True(send("0912345678", "success"));
                // The fourth argument 3 goes out as functionid, and true goes out as direct=1.
                Assert.Equal(new[] { "0912345678", "活動提醒", "3", "test", "1" }, new[] { posted["phoneno"], posted["message"], posted["functionid"], posted["frominfo"], posted["direct"] });
                // An answer other than success makes Send return false; an empty phone number
                // still gets posted and answered.
                Assert.False(send("", "error: phoneno and message are required"));
            }
            finally
            {
                // Frees port 8026 even when an assertion fails.
                listener.Stop();
            }
        }
    }
}

/*
 * Holds the shared test machinery. DatabaseTest gives each test its own SQLite database built from
 * schema.sql. TestRequest runs controllers inside a hand-built System.Web request, and
 * SmtpListener and FtpServer run local servers on fixed ports. TestFile and Json let tests pass
 * uploads to actions and read JSON results. Much of this sets process-wide state
 * (HttpContext.Current, DataDirectory, the app path settings, ConfigurationManager's configuration
 * system, fixed ports), and tests running at once would overwrite it. Each test runs
 * DatabaseTest's constructor first, then TestRequest.Start for each request, then calls into
 * controllers or services.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using ActivityModel.Activity;
using ActivityEntity = ActivityModel.Activity.Activity;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>A fresh database from ActivityModel/schema.sql for each test, in a folder of its own.</summary>
    public abstract class DatabaseTest
    {
        /// <summary>
        /// Unique per test instance; holds test.db and whatever Server.MapPath resolves to.
        /// </summary>
        protected readonly string Folder;

        protected DatabaseTest()
        {
            // xUnit makes a new instance for each test, so each test gets a new Guid folder and an
            // empty database.
            Folder = Path.Combine(Path.GetTempPath(), "activity-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            // Restores the App.config configuration before any service reads it, since an earlier
            // test's request may have left System.Web's in place.
            TestRequest.UseAppConfig();
            // Makes |DataDirectory| in connection strings resolve to this test's folder.
            AppDomain.CurrentDomain.SetData("DataDirectory", Folder + Path.DirectorySeparatorChar);
            // ExecuteNonQuery runs every statement of the script; opening the connection creates
            // test.db.
            Execute(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schema.sql")));
        }

        protected void Execute(string sql, params object[] values)
        {
            using (var connection = new SQLiteConnection("Data Source=" + Path.Combine(Folder, "test.db") + ";BinaryGUID=True"))
            {
                connection.Open();
                var command = connection.CreateCommand();
                command.CommandText = sql;
                for (int i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                command.ExecuteNonQuery();
            }
        }

        protected void AddMember(int memberID, string userName, string email, string mobilePhone = "0912345678")
        {
            // @p3 fills both email columns; home phone, address and creation date are fixed, and
            // tests assert the fixed address back.
            Execute("insert into HS_MemberProfile (MemberID, UserName, NickName, PrimaryEmail, SecondaryEmail, HomePhone, MobilePhone, Address, CreatedDate) values (@p0, @p1, @p2, @p3, @p3, '02-1234', @p4, '台北市', '2024-01-01 00:00:00')",
                memberID, userName, userName + "暱稱", email, mobilePhone);
        }

        /// <summary>The member site's "profile" cookie: each value encrypted with NorviNoEncryptor and the sites' EncryptPwd.</summary>
        protected static string ProfileCookie(int memberID, string userName, string email)
        {
            // Uses the same key that the member tests give to MemberHelper.GetMember; another key
            // fails to decrypt.
            Func<string, string> encrypt = text => JalveRen.String.NorviNoEncryptor.Encrypt(text, "test-password");
            // One cookie named profile whose value holds &-separated subkeys; uid gets "account"
            // plus the ID and unick the name plus a suffix.
            return "profile=uid=" + encrypt("account" + memberID) + "&mid=" + encrypt(memberID.ToString()) + "&uname=" + encrypt(userName)
                + "&unick=" + encrypt(userName + "暱稱") + "&em=" + encrypt(email) + "&sem=" + encrypt(email);
        }

        /// <summary>An activity with one session per limit, open for registration now.</summary>
        protected ActivityEntity AddActivity(string hrefName, int activityTypes = 1, params int[] limits)
        {
            var activity = new ActivityEntity { ActivityName = "活動" + hrefName, ActivityHrefName = hrefName, Description = "說明", Organizer = "主辦", IsShow = true, ActivityTypes = activityTypes };
            // No limits gives one session of limit 10; otherwise there is one session per limit in
            // the given order, which tests rely on through First and Last.
            foreach (var limit in limits.Length == 0 ? new[] { 10 } : limits)
                activity.Session.Add(new Session { SessionName = "場次" + limit, Time = "10:00", Place = "台北", RegStartDate = DateTime.Now.AddDays(-1), RegEndDate = DateTime.Now.AddDays(1), IsShow = true, IsSendMail = activityTypes == 1, MailSubject = "報名完成", MailContent = "<p>{0} 您好，序號 {1}</p>", Limit = limit });
            // Creation must succeed; tests then read ActivityID and each session's SessionID from
            // the returned object.
            Assert.True(new ActivityService.ActivityService().CreateActivity(activity).IsSuccessful);
            return activity;
        }
    }

    /// <summary>An FTP server (python3-pyftpdlib, as the start command runs) on the port that App.config names, into a folder of its own.</summary>
    public sealed class FtpServer : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "activity-ftp-" + Guid.NewGuid().ToString("N"));
        private readonly Process process;

        public FtpServer()
        {
            Directory.CreateDirectory(Folder);
            // Standard error is redirected and read asynchronously into a handler that drops it,
            // so the child never blocks on a full pipe.
            process = Process.Start(new ProcessStartInfo("/usr/bin/python3", "-m pyftpdlib -i 127.0.0.1 -p 2199 -w -u activity -P activity -d " + Folder) { UseShellExecute = false, RedirectStandardError = true });
            process.ErrorDataReceived += (sender, e) => { };
            process.BeginErrorReadLine();
            // Polls the port up to 100 times, 100 ms apart (about 10 seconds), returning at the
            // first connection that succeeds; if none does, the constructor still returns.
            for (int i = 0; i < 100; i++)
            {
                try { new TcpClient("127.0.0.1", 2199).Close(); return; }
                catch (SocketException) { Thread.Sleep(100); }
            }
        }

        public void Dispose()
        {
            // Waiting after Kill means the process has exited before Dispose returns.
            process.Kill();
            process.WaitForExit();
        }
    }

    /// <summary>An SMTP listener on the MailHost that App.config names (127.0.0.1:2525): keeps each mail's recipients and text.</summary>
    public sealed class SmtpListener : IDisposable
    {
        /// <summary>
        /// Each entry is one mail's command lines and message text; readers lock the list, as Serve
        /// does when adding.
        /// </summary>
        public readonly List<string> Mails = new List<string>();
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 2525);

        public SmtpListener()
        {
            listener.Start();
            // A background thread cannot keep the test process alive; clients are served one at a
            // time.
            new Thread(() =>
            {
                // Stop makes AcceptTcpClient throw SocketException, which ends the loop.
                try { while (true) using (var client = listener.AcceptTcpClient()) Serve(client.GetStream()); }
                catch (SocketException) { }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Answers 220 on connect, 250 to each command, 354 after DATA and 221 once QUIT arrives or
        /// the client closes.
        /// </summary>
        private void Serve(Stream stream)
        {
            var reader = new StreamReader(stream);
            var writer = new StreamWriter(stream) { AutoFlush = true, NewLine = "\r\n" };
            writer.WriteLine("220 test");
            var mail = new StringBuilder();
            for (string line; (line = reader.ReadLine()) != null && !line.StartsWith("QUIT");)
            {
                // Command lines such as MAIL FROM and RCPT TO go into the mail too, which is how
                // tests find the recipient.
                mail.AppendLine(line);
                if (line == "DATA")
                {
                    writer.WriteLine("354 go on");
                    // Reads message lines up to the lone dot that ends DATA.
                    while ((line = reader.ReadLine()) != ".")
                        mail.AppendLine(line);
                    lock (Mails) Mails.Add(mail.ToString());
                    // Cleared so a second mail on the same connection starts empty.
                    mail.Clear();
                }
                // This reply also acknowledges the end of DATA.
                writer.WriteLine("250 ok");
            }
            writer.WriteLine("221 bye");
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }

    /// <summary>Runs a controller's action in a request of its own: HttpContext.Current, cookies, output and Server.MapPath.</summary>
    public class TestRequest : HttpWorkerRequest
    {
        private readonly string query, cookie;
        private readonly byte[] form;
        public readonly MemoryStream Output = new MemoryStream();
        /// <summary>
        /// ConfigurationManager's private static configuration system, read and written by
        /// reflection.
        /// </summary>
        private static readonly FieldInfo configSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
        /// <summary>
        /// Created once through its non-public constructor as the client configuration system that
        /// reads the test assembly's config file.
        /// </summary>
        private static readonly object appConfig = Activator.CreateInstance(typeof(ConfigurationManager).Assembly.GetType("System.Configuration.ClientConfigurationSystem"), true);

        public TestRequest(string query, string cookie, string form)
        {
            this.query = query;
            this.cookie = cookie;
            // A null form means no body: a GET with no content headers.
            this.form = form == null ? null : Encoding.UTF8.GetBytes(form);
        }

        /// <summary>Starts a request for the controller; a form (url-encoded) makes it a POST with that body.</summary>
        public static TestRequest Start(Controller controller, string folder, string query = "", string cookie = null, string form = null)
        {
            // Gives System.Web the physical application path (the test output folder) and the
            // virtual root "/".
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            var request = new TestRequest(query, cookie, form);
            // Each Start replaces HttpContext.Current, so the previous request's cookie no longer
            // applies.
            HttpContext.Current = new HttpContext(request);
            // Comes after the new HttpContext, because System.Web may put its own configuration
            // system in place on first use.
            UseAppConfig();
            // The wrapping context replaces Server, so MapPath resolves under the test's folder.
            controller.ControllerContext = new ControllerContext(new Context(HttpContext.Current, folder), new RouteData(), controller);
            return request;
        }

        /// <summary>System.Web puts its own configuration system in place (at its first use, in any test), which finds no Web.config here: the test's App.config stays in use.</summary>
        public static void UseAppConfig()
        {
            configSystem.SetValue(null, appConfig);
        }

        public override string GetUriPath() { return "/"; }
        public override string GetFilePath() { return "/"; }
        public override string GetAppPath() { return "/"; }
        public override string GetQueryString() { return query; }
        public override string GetRawUrl() { return "/?" + query; }
        public override string GetHttpVerbName() { return form == null ? "GET" : "POST"; }
        public override string GetHttpVersion() { return "HTTP/1.0"; }
        /// <summary>
        /// This is the address the application stores as a registration's IP.
        /// </summary>
        public override string GetRemoteAddress() { return "127.0.0.1"; }
        public override int GetRemotePort() { return 50000; }
        public override string GetLocalAddress() { return "127.0.0.1"; }
        public override int GetLocalPort() { return 80; }
        public override string GetKnownRequestHeader(int index)
        {
            // The cookie header goes through as given; content type and length exist only when
            // there is a form body.
            if (index == HeaderCookie) return cookie;
            if (index == HeaderContentType && form != null) return "application/x-www-form-urlencoded";
            if (index == HeaderContentLength && form != null) return form.Length.ToString();
            return null;
        }
        public override byte[] GetPreloadedEntityBody() { return form; }
        /// <summary>
        /// The whole body is in GetPreloadedEntityBody, so System.Web reads no more.
        /// </summary>
        public override bool IsEntireEntityBodyIsPreloaded() { return true; }

        /// <summary>Runs the action as MVC selects and binds it, and returns what it wrote.</summary>
        public string Invoke(Controller controller, string action)
        {
            // Fails the test if MVC finds no action of that name for the request's verb.
            Assert.True(controller.ActionInvoker.InvokeAction(controller.ControllerContext, action));
            // Flushing pushes the buffered response through SendResponseFromMemory into Output.
            HttpContext.Current.Response.Flush();
            return Encoding.UTF8.GetString(Output.ToArray());
        }
        /// <summary>
        /// Status and headers are dropped; only body bytes reach Output.
        /// </summary>
        public override void SendStatus(int statusCode, string statusDescription) { }
        public override void SendKnownResponseHeader(int index, string value) { }
        public override void SendUnknownResponseHeader(string name, string value) { }
        public override void SendResponseFromMemory(byte[] data, int length) { Output.Write(data, 0, length); }
        public override void SendResponseFromFile(string filename, long offset, long length) { }
        public override void SendResponseFromFile(IntPtr handle, long offset, long length) { }
        public override void FlushResponse(bool finalFlush) { }
        public override void EndOfRequest() { }

        private class Context : HttpContextWrapper
        {
            private readonly string folder;
            public Context(HttpContext context, string folder) : base(context) { this.folder = folder; }
            /// <summary>
            /// A new Server on each access, all mapping into the same folder.
            /// </summary>
            public override HttpServerUtilityBase Server { get { return new Server(folder); } }
        }

        private class Server : HttpServerUtilityBase
        {
            private readonly string folder;
            public Server(string folder) { this.folder = folder; }
            /// <summary>
            /// Strips every leading ~ and /, then joins: "~/Upload/a.png" becomes
            /// Folder/Upload/a.png.
            /// </summary>
            public override string MapPath(string path) { return Path.Combine(folder, path.TrimStart('~', '/')); }
        }
    }

    public class TestFile : HttpPostedFileBase
    {
        private readonly string name;
        private readonly byte[] content;
        public TestFile(string name, string content) { this.name = name; this.content = Encoding.UTF8.GetBytes(content); }
        public override string FileName { get { return name; } }
        public override int ContentLength { get { return content.Length; } }
        /// <summary>
        /// A new stream on each access, so every reader starts at position 0.
        /// </summary>
        public override Stream InputStream { get { return new MemoryStream(content); } }
        public override void SaveAs(string filename) { File.WriteAllBytes(filename, content); }
    }

    public static class Json
    {
        /// <summary>A property of an action's JSON data (anonymous objects included).</summary>
        public static object Get(ActionResult result, string name)
        {
            // Throws if the result is not a JsonResult or, because GetProperty returns null, if
            // the property does not exist.
            var data = ((JsonResult)result).Data;
            return data.GetType().GetProperty(name).GetValue(data);
        }
    }
}

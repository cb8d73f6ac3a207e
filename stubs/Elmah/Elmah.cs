// Stand-in for ELMAH (error logging; its package needs the full .NET Framework ASP.NET pipeline): records each
// logged error as a line in the site's App_Data/errors.log.
using System;
using System.IO;
using System.Web;

namespace Elmah
{
    public class Error
    {
        public Error(Exception e)
        {
            Exception = e;
            Time = DateTime.Now;
        }

        public Exception Exception { get; private set; }
        public DateTime Time { get; private set; }
    }

    public class ErrorLog
    {
        private readonly string path;

        private ErrorLog(string path)
        {
            this.path = path;
        }

        public static ErrorLog GetDefault(HttpContext context)
        {
            return new ErrorLog(Path.Combine(HttpRuntime.AppDomainAppPath ?? AppDomain.CurrentDomain.BaseDirectory, "App_Data", "errors.log"));
        }

        public void Log(Error error)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.AppendAllText(path, string.Format("{0:s} {1}: {2}{3}", error.Time, error.Exception.GetType().FullName, error.Exception.Message, Environment.NewLine));
        }
    }
}

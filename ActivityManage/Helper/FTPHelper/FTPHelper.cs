using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Web;
using ActivityModel.Base;

namespace ActivityManage.Helper.FTPHelper
{
    public class FTPHelper
    {
        /// <summary>
        /// 將已存檔的上傳檔案傳到 appSettings FtpServer (FtpUser, FtpPassword) 的 FTP 主機
        /// </summary>
        public static ResultModel FTPUpload(HttpPostedFileBase file, string localPath, string remoteName)
        {
            // Errors come back in the result rather than being thrown.
            ResultModel result = new ResultModel();
            try
            {
                // The trailing slash is trimmed so exactly one slash separates the server and the
                // name.
                var request = (FtpWebRequest)WebRequest.Create(ConfigurationManager.AppSettings["FtpServer"].TrimEnd('/') + "/" + remoteName);
                request.Method = WebRequestMethods.Ftp.UploadFile;
                request.Credentials = new NetworkCredential(ConfigurationManager.AppSettings["FtpUser"], ConfigurationManager.AppSettings["FtpPassword"]);
                request.UseBinary = true;
                // The whole saved file is read into memory, and ContentLength is set to its size.
                byte[] content = File.ReadAllBytes(localPath);
                request.ContentLength = content.Length;
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(content, 0, content.Length);
                }
                // Getting the response completes the upload; server errors are thrown here.
                request.GetResponse().Close();
            }
            catch (Exception ex)
            {
                result.IsSuccessful = false;
                result.ResultMessage = ex.Message;
            }
            return result;
        }
    }
}

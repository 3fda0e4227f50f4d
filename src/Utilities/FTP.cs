using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

namespace EFT_Proj.Utilities
{
    /// <summary>
    /// FTP client for one remote folder (ftp://host/folder/), on FtpWebRequest.
    /// </summary>
    public class FTP
    {
        private readonly string _uri;
        private readonly NetworkCredential _credential;

        public bool UseSSL { get; set; }

        public FTP(string uri, string user, string pass)
        {
            _uri = uri.TrimEnd('/') + "/";
            _credential = new NetworkCredential(user, pass);
        }

        private FtpWebRequest Create(string name, string method)
        {
            var request = (FtpWebRequest)WebRequest.Create(_uri + name);
            request.Method = method;
            request.Credentials = _credential;
            request.EnableSsl = UseSSL;
            return request;
        }

        /// <summary>
        /// Names in the folder (or its subfolder) that contain filter; throws when the server cannot be reached.
        /// </summary>
        public List<string> GetFileList(string subFolder, string filter)
        {
            var request = Create(string.IsNullOrEmpty(subFolder) ? "" : subFolder.Trim('/') + "/", WebRequestMethods.Ftp.ListDirectory);
            using (var response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd().Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(n => Path.GetFileName(n.Trim())).Where(n => n.Contains(filter ?? "")).ToList();
            }
        }

        /// <summary>
        /// Stores the file in the folder under its own name; false when the file is missing or the upload fails.
        /// </summary>
        public bool UploadFile(FileInfo file)
        {
            if (file == null || !file.Exists)
                return false;
            try
            {
                var request = Create(file.Name, WebRequestMethods.Ftp.UploadFile);
                using (var source = file.OpenRead())
                using (var target = request.GetRequestStream())
                    source.CopyTo(target);
                using (request.GetResponse())
                    return true;
            }
            catch (WebException)
            {
                return false;
            }
        }
    }
}

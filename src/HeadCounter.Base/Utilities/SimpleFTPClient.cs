/*
 * Uploads a local file by FTP, in binary mode, into a remote folder under the same file name,
 * signing in with the credential given to the constructor.
 */
using System;
using System.IO;
using System.Net;

namespace ZentaRen.Utilities
{
    public class SimpleFTPClient
    {
        private readonly NetworkCredential _credential;

        public SimpleFTPClient(string domain, NetworkCredential credential)
        {
            HostId = domain;
            _credential = credential;
        }

        public string HostId { get; private set; }

        public void UploadFile(string localFile, Uri folder)
        {
            var target = new Uri(folder.AbsoluteUri.TrimEnd('/') + "/" + Path.GetFileName(localFile));
            var request = (FtpWebRequest)WebRequest.Create(target);
            request.Method = WebRequestMethods.Ftp.UploadFile;
            request.Credentials = _credential;
            request.UseBinary = true;

            using (var requestStream = request.GetRequestStream())
            using (var fileStream = File.OpenRead(localFile))
            {
                fileStream.CopyTo(requestStream);
            }

            // The request stream must be closed before this call. Getting the response waits for
            // the server to finish the transfer, and a failed upload surfaces here as a
            // WebException.
            using (request.GetResponse())
            {
            }
        }
    }
}

using System;
using System.IO;
using System.Net;
using Alsaren.IUS.Common.IO;

namespace Alsaren.miviVel.Common.Storage.Download
{
    /// <summary>
    /// Fetches stored files by the token <see cref="UploadHelper"/> handed out (the file's address).
    /// </summary>
    public static class DownloadHelper
    {
        /// <summary>
        /// Downloads the file into <paramref name="folder"/> (the temp folder when empty) and returns it.
        /// The two unnamed arguments (progress and cancellation of the original) are not used.
        /// </summary>
        public static IDownloadWorker GetFile(string token, string folder, object progress, object cancellation, int timeout = 30000)
        {
            folder = string.IsNullOrEmpty(folder) ? Path.GetTempPath() : folder;
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, Guid.NewGuid().ToString("N") + Path.GetExtension(new Uri(token).AbsolutePath));
            var request = WebRequest.Create(token);
            request.Timeout = timeout;
            using (var response = request.GetResponse())
            using (var input = response.GetResponseStream())
            using (var output = File.Create(path))
            {
                input.CopyTo(output);
            }
            return new FileBuffer(path);
        }
    }
}

using System.Threading;
using System.Threading.Tasks;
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

        /// <summary>
        /// Downloads the file the token (its address) names to <paramref name="filePath"/>,
        /// reporting the part done (0 to 1) when the size is known.
        /// </summary>
        public static async Task GetFileAsync(string token, string filePath, Action<double> progress = null, CancellationTokenSource cancelTokenSource = null)
        {
            var cancellation = cancelTokenSource?.Token ?? CancellationToken.None;
            var request = WebRequest.Create(token);
            using (var response = await request.GetResponseAsync().ConfigureAwait(false))
            using (var input = response.GetResponseStream())
            using (var output = File.Create(filePath))
            {
                var buffer = new byte[81920];
                long done = 0;
                int read;
                while ((read = await input.ReadAsync(buffer, 0, buffer.Length, cancellation).ConfigureAwait(false)) > 0)
                {
                    await output.WriteAsync(buffer, 0, read, cancellation).ConfigureAwait(false);
                    done += read;
                    if (response.ContentLength > 0)
                    {
                        progress?.Invoke((double)done / response.ContentLength);
                    }
                }
            }
        }
    }
}

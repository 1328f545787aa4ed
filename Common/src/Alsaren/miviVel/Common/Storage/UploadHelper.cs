using System;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Alsaren.miviVel.Common.Storage.Upload;

namespace Alsaren.miviVel.Common.Storage
{
    /// <summary>
    /// Uploads small files (posters, images) to the storage the server names.
    /// </summary>
    public static class UploadHelper
    {
        /// <summary>
        /// Gives the authorization for one file name; set by the client manager after it connects.
        /// </summary>
        public static Func<string, string> GetAuthorization { get; set; }

        /// <summary>
        /// POSTs the bytes to <c>{storage.Url}/storage/upload?name=…</c> with the authorization
        /// header, and returns the token the storage answers (the stored file's address).
        /// <paramref name="fileName"/> defaults to a new id.
        /// </summary>
        public static async Task<string> UploadFileAsync(StorageInfo storage, byte[] bytes, string fileName)
        {
            fileName = string.IsNullOrEmpty(fileName) ? Guid.NewGuid().ToString("N") : fileName;
            using (var client = new WebClient())
            {
                var authorization = GetAuthorization?.Invoke(fileName);
                if (!string.IsNullOrEmpty(authorization))
                {
                    client.Headers[HttpRequestHeader.Authorization] = authorization;
                }
                var answer = await client.UploadDataTaskAsync(storage.Url.TrimEnd('/') + "/storage/upload?name=" + Uri.EscapeDataString(fileName), "POST", bytes);
                return Encoding.UTF8.GetString(answer);
            }
        }
    }
}

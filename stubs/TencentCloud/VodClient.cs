// Stand-in for the TencentCloud SDK's VOD client (not served here): the upload sessions live in a
// local folder, the one the COSXML stand-in stores objects in (environment variable
// MIVIVEL_CLOUD_FOLDER, else "mivivel-cloud" in the temp folder).
using System;
using System.IO;
using TencentCloud.Common;
using TencentCloud.Vod.V20180717.Models;

namespace TencentCloud.Vod.V20180717
{
    /// <summary>
    /// Hands out upload sessions and commits the uploaded media.
    /// </summary>
    public class VodClient
    {
        private const string Bucket = "vod-1250000000";
        private readonly Credential _credential;
        private readonly string _region;

        /// <summary>
        /// A client for one region.
        /// </summary>
        public VodClient(Credential credential, string region)
        {
            _credential = credential;
            _region = region;
        }

        /// <summary>
        /// Opens a session: a new object key under the bucket and a temporary key valid one hour.
        /// </summary>
        public ApplyUploadResponse ApplyUploadSync(ApplyUploadRequest request)
        {
            var sessionKey = Guid.NewGuid().ToString("N");
            var path = "/" + sessionKey + "/" + request.MediaName;
            var sessions = Path.Combine(StorageFolder, ".sessions");
            Directory.CreateDirectory(sessions);
            File.WriteAllText(Path.Combine(sessions, sessionKey), path);
            return new ApplyUploadResponse
            {
                StorageBucket = Bucket,
                StorageRegion = _region,
                VodSessionKey = sessionKey,
                MediaStoragePath = path,
                TempCertificate = new TempCertificate
                {
                    SecretId = _credential.SecretId,
                    SecretKey = _credential.SecretKey,
                    Token = Guid.NewGuid().ToString("N"),
                    ExpiredTime = (ulong)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds + 3600
                }
            };
        }

        /// <summary>
        /// Ends a session whose object has been stored and answers its address.
        /// </summary>
        public CommitUploadResponse CommitUploadSync(CommitUploadRequest request)
        {
            var session = Path.Combine(StorageFolder, ".sessions", request.VodSessionKey ?? string.Empty);
            if (!File.Exists(session))
            {
                throw new InvalidOperationException("unknown VodSessionKey");
            }
            var path = File.ReadAllText(session);
            if (!File.Exists(Path.Combine(StorageFolder, Bucket, path.TrimStart('/'))))
            {
                throw new InvalidOperationException("media not uploaded: " + path);
            }
            File.Delete(session);
            return new CommitUploadResponse
            {
                MediaUrl = "http://" + Bucket + ".vod2.myqcloud.com" + path,
                FileId = request.VodSessionKey
            };
        }

        /// <summary>
        /// The folder holding the stored objects and the open sessions.
        /// </summary>
        private static string StorageFolder =>
            Environment.GetEnvironmentVariable("MIVIVEL_CLOUD_FOLDER")
            ?? Path.Combine(Path.GetTempPath(), "mivivel-cloud");
    }
}

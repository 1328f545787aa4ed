/*
 * Uploads a file to a video service in resumable fragments. UploadVideo either starts a new upload
 * through InitUpload (an init call, then an upload-host lookup) or, when the record holds an
 * object token, asks the upload host how far the earlier run got. It then posts fragments from
 * that offset and saves the returned offset and context through the recorder after each one. After
 * the last fragment it looks up the video id by object name and deletes the record. Every request
 * goes through Call, which signs it with the credentials and adds the object token only for
 * requests to the upload host.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using miviVel.Video.Management.Exceptions;
using miviVel.Video.Management.Helpers;
using miviVel.Video.Management.Managers;
using miviVel.Video.Management.Utilities.CustomUploader;
using miviVel.Video.Management.Utilities.miviVelUploader.module;
using miviVel.Video.Management.Utilities.miviVelUploader.param;
using Newtonsoft.Json;

namespace miviVel.Video.Management.Utilities.miviVelUploader
{
    /// <summary>
    /// Netease VOD client: starts an upload (object token, bucket, object name), asks the upload
    /// host, sends the file in fragments of <see cref="Config.UploadDataSize"/> bytes and asks the
    /// video id at the end. The service address is <c>Config.VideoSettingInfo.Url</c>. Progress is
    /// kept by <see cref="UploadRecorder"/>, so an interrupted upload resumes at the offset the host
    /// reports.
    /// </summary>
    public class WYCloudClient : IUploadVideoClient
    {
        /// <summary>
        /// Supplies the AppKey header and the AppSecret that Call hashes into CheckSum.
        /// </summary>
        private readonly Credentials _credentials;
        /// <summary>
        /// Only ConnectionTimeout is read, once for each request's web client.
        /// </summary>
        private readonly ClientConfiguration _clientConfiguration;

        /// <summary>Raised after each fragment with the percentage sent.</summary>
        public event EventHandler<UploadRecorderArgs> ProcessChanged;

        /// <summary>The folder of the upload records.</summary>
        public string UploadRecorderDic { get; set; }

        /// <summary>The account the records belong to.</summary>
        public string Id { get; set; }

        /// <summary>
        /// A client with the app's key pair and timeout.
        /// </summary>
        public WYCloudClient(Credentials credentials, ClientConfiguration clientConfiguration)
        {
            _credentials = credentials;
            _clientConfiguration = clientConfiguration;
        }

        /// <summary>
        /// Uploads the file, resuming a recorded upload; null when cancelled.
        /// </summary>
        public UploadInfo UploadVideo(string uploadId, string title, string filePath, CancellationToken cancellationToken)
        {
            // The record name depends only on the file path, so a later call for the same path
            // resumes even with a different title or uploadId; UploadRecorderDic must be set
            // first, because Path.Combine throws on null.
            var recorder = new UploadRecorder(Path.Combine(UploadRecorderDic, EncryptHelper.ToMD5(filePath) + ".txt"));
            var info = recorder.uploadAgain ? recorder.getRecorderInfo() : null;
            // A record without an object token is treated as no record. The new one is saved
            // before any data is sent, so an interruption right after init still resumes with the
            // same object.
            if (string.IsNullOrEmpty(info?.xNosToken))
            {
                info = InitUpload(title, filePath);
                recorder.saveRecorderInfo(info);
            }
            else
            {
                // The host's offset is trusted over the saved one, because a fragment may have
                // been accepted after the last save.
                var offset = Call<QueryOffsetParam>(ObjectUrl(info) + "?uploadContext&version=1.0&context=" + info.Context, null, info.xNosToken);
                info.Offset = offset.offset;
            }

            using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                while (info.Offset < stream.Length)
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        return null;
                    }
                    stream.Position = info.Offset;
                    // Each fragment is UploadDataSize bytes except the last, which is whatever
                    // remains of the file.
                    var buffer = new byte[Math.Min(Config.UploadDataSize, stream.Length - info.Offset)];
                    var read = 0;
                    // Stream.Read may return fewer bytes than requested, so reading repeats until
                    // the fragment is full.
                    while (read < buffer.Length)
                    {
                        read += stream.Read(buffer, read, buffer.Length - read);
                    }
                    // Only the fragment that ends exactly at the file length is sent with
                    // complete=true.
                    var complete = info.Offset + buffer.Length == stream.Length ? "true" : "false";
                    var url = ObjectUrl(info) + "?version=1.0&offset=" + info.Offset + "&complete=" + complete + "&context=" + info.Context;
                    var fragment = Call<UploadVideoFragmentParam>(url, buffer, info.xNosToken);
                    // The next offset comes from the host's answer rather than from adding the
                    // fragment length, so the loop ends when the host reports the whole file.
                    info.Offset = fragment.offset;
                    info.Context = fragment.context;
                    info.RemainderSize = stream.Length - info.Offset;
                    recorder.saveRecorderInfo(info);
                    // The multiplication happens in long before the division: an offset of
                    // 3,000,000 of 12,000,000 bytes gives 300,000,000 / 12,000,000 = 25.
                    ProcessChanged?.Invoke(this, new UploadRecorderArgs(uploadId, info.Vid, string.Empty, title, filePath,
                        (int)(info.Offset * 100 / stream.Length)));
                }
            }

            // This request carries no object token and asks about this object name only.
            var query = Call<QueryVideoIDorWatermarkIDParam>(Config.VideoSettingInfo.Url + "/app/vod/video/query",
                Json(new QueryVideoIDorWatermarkIDModule(new[] { info.ObjectName }.ToList())), null);
            var vid = query.ret?.list?.FirstOrDefault(x => x.objectName == info.ObjectName)?.vid;
            if (vid == null)
            {
                throw new MivivelException("No video id for " + info.ObjectName + ": " + query.msg);
            }
            // The record is removed only once a video id is found; otherwise the next run finds
            // the host offset at the file end, skips the loop and repeats this query.
            recorder.deleteRecorder();
            return new UploadInfo(Config.VideoSettingInfo.Url + "/" + info.Bucket + "/" + info.ObjectName, vid.ToString());
        }

        private RecorderInfoModule InitUpload(string title, string filePath)
        {
            var init = Call<InitUploadVideoParam>(Config.VideoSettingInfo.Url + "/app/vod/upload/init",
                Json(new { originFileName = Path.GetFileName(filePath) }), null);
            if (init.ret == null)
            {
                throw new MivivelException("Upload init failed: " + init.msg);
            }
            // The bucket from init picks the upload host, and the first host listed is kept; First
            // throws when the list is empty.
            var host = Call<GetUploadHostParam>(Config.VideoSettingInfo.Url + "/lbs?version=1.0&bucketname=" + init.ret.bucket, null, null);
            return new RecorderInfoModule
            {
                FilePath = filePath,
                FileName = Path.GetFileName(filePath),
                Title = title,
                Bucket = init.ret.bucket,
                ObjectName = init.ret.objectName,
                xNosToken = init.ret.xNosToken,
                UploadHost = host.upload.First(),
                RemainderSize = new FileInfo(filePath).Length
            };
        }

        private static string ObjectUrl(RecorderInfoModule info)
        {
            return info.UploadHost + "/" + info.Bucket + "/" + info.ObjectName;
        }

        private static byte[] Json(object body)
        {
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
        }

        /// <summary>
        /// GET when there is no body, else POST; signed with the app key, a nonce, the time and
        /// SHA1(secret + nonce + time).
        /// </summary>
        private T Call<T>(string url, byte[] body, string nosToken)
        {
            // A new web client is made for each request and disposed after it.
            using (var client = new UploadWebClient(_clientConfiguration.ConnectionTimeout))
            {
                var nonce = Guid.NewGuid().ToString("N");
                // Seconds since the Unix epoch, in UTC.
                var curTime = ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds).ToString();
                client.Headers["AppKey"] = _credentials.AppKey;
                client.Headers["Nonce"] = nonce;
                client.Headers["CurTime"] = curTime;
                client.Headers["CheckSum"] = CheckSum(_credentials.AppSecret + nonce + curTime);
                client.Headers[HttpRequestHeader.ContentType] = "application/json;charset=utf-8";
                if (nosToken != null)
                {
                    client.Headers["x-nos-token"] = nosToken;
                }
                // A GET when there is no body, else a POST; the reply is decoded as UTF-8 JSON
                // into T.
                var answer = body == null ? client.DownloadData(url) : client.UploadData(url, "POST", body);
                return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(answer));
            }
        }

        private static string CheckSum(string text)
        {
            using (var sha1 = SHA1.Create())
            {
                // BitConverter gives "AB-01" for the bytes 0xAB, 0x01, which becomes "ab01".
                return BitConverter.ToString(sha1.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty))).Replace("-", "").ToLowerInvariant();
            }
        }
    }
}

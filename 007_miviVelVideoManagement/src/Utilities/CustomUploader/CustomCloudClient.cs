/*
 * Uploads a local video file to a server in 512 KB chunks by HTTP POST, resuming from an offset
 * the server reports. UploadVideo names a progress record after the MD5 of the file path and calls
 * UpLoadFile. UpLoadFile hashes the file contents, asks IsResume whether the file is finished or
 * partly sent, then posts chunks with Content-Range headers. Each reply gives the next offset and
 * the video id; a record is saved and ProcessChanged fires with a percentage. UploadRecorderDic
 * and Id must be set first, since they supply the record folder and the client id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using miviVel.Video.Management.Helpers;
using miviVel.Video.Management.Managers;
using miviVel.Video.Management.Utilities.miviVelUploader;
using Alsaren.IUS.Common.Utilities;

namespace miviVel.Video.Management.Utilities.CustomUploader
{
    public  class CustomCloudClient : IUploadVideoClient
    {
        public string UploadRecorderDic { get; set; }
        public string Id { get; set; }

        private readonly string _uploadUrl;
        private readonly string _uploadServer;
        private ClientConfiguration _clientConfiguration;
        private readonly Credentials _credentials;
        /// <summary>
        /// Builds the chunk endpoint once from uploadServer. The string is joined without adding or
        /// trimming a slash, so a trailing '/' produces a double slash.
        /// </summary>
        public CustomCloudClient(string uploadServer, Credentials credentials, ClientConfiguration clientConfiguration)
        {
            _clientConfiguration = clientConfiguration;
            _credentials = credentials;
            _uploadServer = uploadServer;
            _uploadUrl = uploadServer + "/VodVideo/Videos/UploadVideo";
        }

        public UploadInfo UploadVideo(string uploadId, string title, string filePath, CancellationToken cancellationToken)
        {
            // The record is keyed by the file path, not its contents, while the server-side resume
            // is keyed by the content MD5.
            string recorderFilePath = System.IO.Path.Combine(UploadRecorderDic, EncryptHelper.ToMD5(filePath) + ".txt");
            UploadRecorder recorder = new UploadRecorder(recorderFilePath);

            // 512 is in kilobytes; UpLoadFile multiplies it by 1024.
            string returnVideoId = UpLoadFile(uploadId, title, filePath, 512, Id, recorder, cancellationToken, out string uploadVid);
            var recordInfo = UploadRecorder.GetRecorderInfo(recorderFilePath);
            // Uses the vid from the upload, then the record, and falls back to a fresh id.
            string vid = uploadVid ?? recordInfo?.Vid ?? IdHelper.Generate<string>();

            return new UploadInfo(returnVideoId, vid);

        }

        /// <summary>
        /// Asks the server for the resume state of the file, named by content MD5 plus extension.
        /// The reply is stripped of quotes and split on '&amp;'. The first part is the offset to
        /// continue from; the second, with any third part rejoined by '&amp;', is the video url.
        /// "1048576&amp;" gives 1048576 and an empty url. "0&amp;x" gives 0 and url x, which the
        /// caller treats as already uploaded. A reply without '&amp;' gives 0 and an empty url.
        /// </summary>
        private int IsResume(WebClient webClient, string md5Str, string clientId, string fileextname, out string videourl)
        {
            var url = _uploadServer + "/VodVideo/Videos/GetRsume?md5str=" + md5Str + fileextname + "&clientid=" + clientId;
            var resBytes = webClient.DownloadData(url);
            var resultString = Encoding.UTF8.GetString(resBytes).Trim('\"').Split('&');
            if (resultString.Length > 1)
            {
                videourl = resultString[1];
                if (resultString.Length > 2) videourl = videourl + "&" + resultString[2];
               
                if (!string.IsNullOrEmpty(resultString[0]))
                {
                    // int.Parse throws on a non-numeric offset; the exception reaches UpLoadFile's
                    // outer catch and is wrapped there.
                    return int.Parse(resultString[0]);
                }
            }
            else
            {
                videourl = string.Empty;
            }
            return 0;
        }

        private string GetStreamMd5(Stream stream)
        {
            // Hashing reads the stream to its end and leaves Position there. The upload loop sets
            // Position again before each read.
            MD5CryptoServiceProvider md5CryptoServiceProvider = new MD5CryptoServiceProvider();
            byte[] md5Hash = md5CryptoServiceProvider.ComputeHash(stream);
            // Yields upper-case hex pairs with the dashes removed: 32 characters for an MD5 hash.
            return BitConverter.ToString(md5Hash).Replace("-", "");
        }

        private string UpLoadFile(string uploadId, string title, string filePath, int byteCount, string clientId, UploadRecorder recorder, CancellationToken cancelToken, out string uploadVid)
        {
            uploadVid = null;
            // Converts the chunk size from kilobytes to bytes, so 512 becomes 524288.
            byteCount = byteCount * 1024;
            UploadWebClient webClient = new UploadWebClient(_clientConfiguration.ConnectionTimeout);
            // The app key and secret go out as network credentials on every request this client
            // makes.
            webClient.Credentials = new NetworkCredential(_credentials.AppKey, _credentials.AppSecret);

            FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            //计算MD5
            string md5Str = GetStreamMd5(fs);
            BinaryReader br = new BinaryReader(fs);
            long fileSize = fs.Length;
            string fileExtName = System.IO.Path.GetExtension(filePath);

            string returnVideoId;
            try
            {
                //是否断点续传
                long result = IsResume(webClient, md5Str, clientId, fileExtName, out returnVideoId);
                // A non-empty video url from the resume query means the server already has the
                // whole file. Progress jumps to 100 and no chunks are sent, and uploadVid stays
                // null in this case.
                if (!string.IsNullOrEmpty(returnVideoId))
                {
                    OnProcessChanged(new UploadRecorderArgs(uploadId, "0", returnVideoId, title, filePath, 100));
                    return returnVideoId;
                }

                // A negative offset is treated as a start from the beginning.
                if (result < 0)
                    result = 0;
                long position = result;
                var fileName = filePath.Substring(filePath.LastIndexOf('\\') + 1);
                var recorderInfo = UploadRecorder.GetRecorderInfo(recorder.RecordFilePath);
                // Reuses the vid from the record of an earlier interrupted run, so a resumed
                // upload keeps one id. A new id is generated only when there is no record or it
                // has no vid.
                string vid = recorderInfo?.Vid;
                if (string.IsNullOrEmpty(vid))
                {
                    vid = IdHelper.Generate<string>();
                }
                uploadVid = vid;
                // Stops when the offset reaches the file length or cancellation is requested. Each
                // next position comes from the server's reply, not from the number of bytes just
                // sent.
                while (position < fs.Length && !cancelToken.IsCancellationRequested)
                {
                    try
                    {
                        //将文件流的游标移到实际位置
                        fs.Position = position;
                        //从当前流中读取的下一个字节
                        byte[] bBuffer;
                        // The last chunk is cut to what remains: for a 1,000,000-byte file at
                        // position 524288, it is 475712 bytes.
                        if ((position + byteCount) > fileSize)
                        {
                            bBuffer = new byte[Convert.ToInt64(fileSize - position)];
                            br.Read(bBuffer, 0, Convert.ToInt32(fileSize - position));
                        }
                        else
                        {
                            bBuffer = new byte[byteCount];
                            br.Read(bBuffer, 0, byteCount);
                        }

                        webClient.Headers.Remove(HttpRequestHeader.ContentRange);
                        // The range end is inclusive, so the first 512 KB chunk of a
                        // 1,000,000-byte file sends bytes 0-524287/1000000. The old header is
                        // removed first because the client's headers carry over between requests.
                        webClient.Headers.Add(HttpRequestHeader.ContentRange, "bytes " + position + "-" + (position + bBuffer.Length - 1) + "/" + fs.Length);
                        // Names the target by content MD5 plus extension, the same key IsResume
                        // queries with.
                        string uploadUrl = _uploadUrl + "?&filename=" + md5Str + System.IO.Path.GetExtension(fileName) + "&clientid=" + clientId;
                        var result1 = webClient.UploadData(uploadUrl, "POST", bBuffer);
                        string temp = System.Text.Encoding.Default.GetString(result1);
                        string[] resultString = temp.Trim('\"').Split('&');

                        // The reply holds the server's new offset, then the video id after '&',
                        // with any third part rejoined by '&' as in IsResume.
                        position = long.Parse(resultString[0]);
                        // A truncated percentage: 524288 of 1,000,000 bytes gives 52.
                        int processValue = (int)((((double)position) / ((double)fs.Length)) * 100);
                        
                        returnVideoId = resultString[1];
                        if (resultString.Length > 2) returnVideoId = returnVideoId + "&" + resultString[2];
                        long reminderSize = fs.Length - position;

                        miviVel.Video.Management.Utilities.miviVelUploader.module.RecorderInfoModule recorderInfo1 = new miviVelUploader.module.RecorderInfoModule()
                        {
                            Title=title,
                            FileName = System.IO.Path.GetFileName(filePath),
                            FilePath = filePath,
                            Bucket = string.Empty,
                            UploadHost = _uploadServer,
                            ObjectName = md5Str,
                            Offset = position,
                            Context = null,
                            RemainderSize = reminderSize,
                            xNosToken = string.Empty,
                            Vid = vid
                        };
                        // If cancellation arrived during the POST, this chunk's record save and
                        // progress report are skipped.
                        if (cancelToken.IsCancellationRequested)
                        {
                            break;
                        }
                        // Saved after each acknowledged chunk, so an interrupted run can resume
                        // with the same vid and offset.
                        recorder.saveRecorderInfo(recorderInfo1);
                        OnProcessChanged(new UploadRecorderArgs(uploadId, "0", returnVideoId, title, filePath, processValue));

                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
                // A non-empty video id at the end removes the resume record. A cancelled upload
                // also drops its record, so a later run gets a fresh vid.
                if (!string.IsNullOrEmpty(returnVideoId))
                {
                    recorder.deleteRecorder();
                }
                if (cancelToken.IsCancellationRequested)
                {
                    recorder.deleteRecorder();
                }
            }
            catch (WebException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                // A WebException passes through unchanged, including one rethrown from the chunk
                // loop. Any other exception becomes a plain Exception whose message carries the
                // original's ToString output.
                throw new Exception(string.Format("UpLoad file error:{0}", ex));
            }
            finally
            {
                // Closing the reader and stream here releases the file even when the upload fails
                // or is cancelled.
                br.Close();
                fs.Close();
            }
            GC.Collect();
            return returnVideoId;
        }

        /// <summary>
        /// Handlers run synchronously on the thread that called UploadVideo.
        /// </summary>
        protected virtual void OnProcessChanged(UploadRecorderArgs e)
        {
            ProcessChanged?.Invoke(this, e);
        }

        public event EventHandler<UploadRecorderArgs> ProcessChanged;



    }
}

/*
 * Uploads a local video file to Tencent Cloud VOD through a resumable, parallel multipart upload
 * to COS. UploadVideo names a recorder file after the MD5 of the file path. DoUpload reuses the
 * ApplyUpload response saved in that recorder while its temporary certificate is still valid, and
 * otherwise applies for a new one. DoUploadAction builds a COS client from that certificate, and
 * MultiUpload sends the parts in rounds of up to POOL_SIZE threads, saving each finished part's
 * number and ETag so an interrupted upload can resume. The COS upload is then completed, the VOD
 * session committed, and the media URL rebased onto the configured video URL.
 */
using COSXML;
using COSXML.Auth;
using COSXML.CosException;
using COSXML.Model.Object;
using COSXML.Model.Tag;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using TencentCloud.Common;
using TencentCloud.Vod.V20180717;
using TencentCloud.Vod.V20180717.Models;
using miviVel.Video.Management.Exceptions;
using miviVel.Video.Management.Helpers;
using miviVel.Video.Management.Managers;
using miviVel.Video.Management.Utilities.miviVelUploader.module;
using miviVel.Video.Management.Utilities.miviVelUploader.util;
using Alsaren.IUS.Common.Utilities;

namespace miviVel.Video.Management.Utilities.miviVelUploader
{
    /// <summary>
    /// Tencent Cloud client.
    /// </summary>
    public class TXCloudClient : IUploadVideoClient
    {
        /// <summary>
        /// Region used for the VodClient when InitVodUploadClient is called without one; the COS
        /// region comes from the apply response instead.
        /// </summary>
        private const string DEFAULT_REGIN = "ap-shanghai";
        /// <summary>
        /// Starting part size of 1 MiB; MultiUpload enlarges it only when the file would otherwise
        /// need more than MAX_PART_NUM parts.
        /// </summary>
        private const long MIN_PART_SIZE = 1024L * 1024L; // 1M
        private const long MAX_PART_NUM = 10000L; // Number of multipart upload parts limit for COS 
        /// <summary>
        /// Number of part threads started per round in MultiUpload, and the length of its pool and
        /// threadPool arrays.
        /// </summary>
        private const int POOL_SIZE = 10;//upload part degree of concurrency
        private Credentials credentials;
        private ClientConfiguration clientConfiguration;

        /// <summary>
        /// Raised with a whole-number percentage once before the first part and after every
        /// finished part.
        /// </summary>
        public event EventHandler<UploadRecorderArgs> ProcessChanged;

        /// <summary>
        /// Directory for recorder files; it must be set before UploadVideo, because Path.Combine
        /// needs it to build the recorder path.
        /// </summary>
        public string UploadRecorderDic { get; set; }

        public string Id { get; set; }

        public TXCloudClient(Credentials credentials, ClientConfiguration clientConfiguration)
        {
            this.credentials = credentials;
            this.clientConfiguration = clientConfiguration;
            Init();
        }

        private void Init()
        {
            // Assigns members of the Config type rather than this instance, so these values are
            // shared by every client, and the most recently constructed client's settings are the
            // ones in effect.
            Config.ConnectionTimeout = clientConfiguration.ConnectionTimeout;
            Config.AppKey = credentials.AppKey;
            Config.AppSecret = credentials.AppSecret;
        }

        private VodClient InitVodUploadClient(string region = DEFAULT_REGIN)
        {
            return new VodClient(new Credential { SecretId = credentials.AppKey, SecretKey = credentials.AppSecret }, region);
        }

        public UploadInfo UploadVideo(string uploadId, string title, string filePath, CancellationToken cancellationToken)
        {
            // The same file path always hashes to the same recorder name, which is how a later
            // call finds the progress of an interrupted upload.
            string recorderPath = Path.Combine(UploadRecorderDic, EncryptHelper.ToMD5(filePath) + ".txt");
            //文件填写上传进度
            UploadRecorder recorder = new UploadRecorder(recorderPath);
            CommitUploadResponse resp = DoUpload(uploadId, title, filePath, recorder, cancellationToken);
            // Falls back to a generated id when the commit response carries no file id.
            string vid = resp.FileId ?? IdHelper.Generate<string>();
            // Keeps everything after the "myqcloud.com" host text, such as the object path, and
            // prefixes it with the configured video URL.
            int startIndex = resp.MediaUrl.IndexOf("myqcloud.com") + "myqcloud.com".Length;
            string videoUrl = resp.MediaUrl.Substring(startIndex);
            return new UploadInfo(Config.VideoSettingInfo.Url + videoUrl, vid);
        }
        /// <summary>
        /// The upload method
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private CommitUploadResponse DoUpload(string uploadId, string title, string filePath, UploadRecorder recorder, CancellationToken cancelToken)
        {
            VodClient vodClient = InitVodUploadClient();
            string fileName = FileUtil.getFileName(filePath);
            VodUploadRequest request = new VodUploadRequest()
            {
                UploadId = uploadId,
                Title = title,
                FilePath = filePath,
                Recorder = recorder,
                CancellationToken = cancelToken,
                MediaName = fileName,
                MediaType = Path.GetExtension(fileName).Substring(1)
            }; // 申请上传
            ApplyUploadResponse applyResp = null;

            // A resumed upload tries to reuse the saved apply response, so it keeps the same
            // storage path and session key that its finished parts belong to.
            if (recorder.uploadAgain)
            {
                RecorderInfoModule recorderInfo = recorder.getRecorderInfo();

                if (!string.IsNullOrWhiteSpace(recorderInfo.Context))
                {
                    applyResp = JsonConvert.DeserializeObject<ApplyUploadResponse>(recorderInfo.Context);
                    // Despite its name, exprireTime holds the current Unix time in seconds. A
                    // certificate whose ExpiredTime is earlier than this is discarded, which
                    // forces a fresh application.
                    int exprireTime = (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;

                    if (applyResp.TempCertificate.ExpiredTime.HasValue)
                    {
                        if ((int)applyResp.TempCertificate.ExpiredTime.Value < exprireTime)
                        {
                            applyResp = null; //凭证已经过期，需要重新加载
                        }
                    }
                }
            }

            if (applyResp == null)
            {
                // A new application is saved with an empty FinishParts, so part tracking starts
                // over for the new session.
                applyResp = vodClient.ApplyUploadSync(request);
                recorder.saveRecorderInfo(new RecorderInfoModule()
                {
                    Title = title,
                    FileName = fileName,
                    FilePath = filePath,
                    Bucket = applyResp.StorageBucket,
                    Context = JsonConvert.SerializeObject(applyResp),
                    FinishParts = new Dictionary<int, string>()
                });
            }
            // 上传
            DoUploadAction(applyResp, request);
            // 结束上传
            return vodClient.CommitUploadSync(new CommitUploadRequest()
            {
                VodSessionKey = applyResp.VodSessionKey
            });
        }

        /// <summary>
        ///调用腾讯云的上传文件COSXML进行多段分片上传
        /// </summary>
        private void DoUploadAction(ApplyUploadResponse applyResp, VodUploadRequest req)
        {
            // The app id is taken as the last dash-separated segment of the bucket name; for
            // example, "videos-125" gives "125".
            string[] bucketSplit = applyResp.StorageBucket.Split('-');
            string appId = bucketSplit[bucketSplit.Length - 1];

            //初始化 CosXmlConfig
            CosXmlConfig config = new CosXmlConfig.Builder()
                                                  .SetAppid(appId)//设置 appid
                                                  .SetRegion(applyResp.StorageRegion)
                                                  .SetDebugLog(false)
                                                  .SetConnectionLimit(512)
                                                  .Build();

            // COS is signed with the temporary certificate from the apply response, not the
            // account keys, so its ExpiredTime also bounds how long these calls are authorised.
            DefaultSessionQCloudCredentialProvider qCloudCredentialProvider = new DefaultSessionQCloudCredentialProvider(
                applyResp.TempCertificate.SecretId,
                applyResp.TempCertificate.SecretKey,
                (long)applyResp.TempCertificate.ExpiredTime.Value,
                applyResp.TempCertificate.Token
            );

            CosXmlServer cosXmlServer = new CosXmlServer(config, qCloudCredentialProvider);

            MultiUpload(cosXmlServer, applyResp.StorageBucket, applyResp.MediaStoragePath, req);
        }

        private void MultiUpload(CosXml cosXml, string bucket, string key, VodUploadRequest req)
        {
            try
            {
                string fileName = Path.GetFileName(req.FilePath);
                var recorderInfo = req.Recorder.getRecorderInfo();
                recorderInfo.Title = req.Title;
                recorderInfo.FileName = fileName;
                recorderInfo.FilePath = req.FilePath;
                recorderInfo.Bucket = bucket;
                recorderInfo.UploadHost = "vod.tencentcloudapi.com";

                string uploadId = null;

                // An empty xNosToken means no COS multipart upload has been started yet. Otherwise
                // the stored upload id is reused, so the earlier parts still count.
                if (string.IsNullOrWhiteSpace(recorderInfo.xNosToken))
                {
                    InitMultipartUploadRequest initMultipartUploadRequest = new InitMultipartUploadRequest(bucket, key);
                    //同步请求
                    InitMultipartUploadResult initMultipartUploadResult = cosXml.InitMultipartUpload(initMultipartUploadRequest);
                    uploadId = initMultipartUploadResult.initMultipartUpload.uploadId;
                    recorderInfo.xNosToken = uploadId;
                }
                else
                {
                    uploadId = recorderInfo.xNosToken;
                }

                // Earlier parts are loaded here from FinishParts, and new parts are added as they
                // finish, so the completion request lists every part.
                CompleteMultipartUploadRequest completeMultiUploadRequest = new CompleteMultipartUploadRequest(bucket, key, uploadId);

                FileInfo fileInfo = new FileInfo(req.FilePath);
                long fileLen = fileInfo.Length; //文件大小
                long partSize = MIN_PART_SIZE;
                // Ceiling division: a 5 MiB + 1 byte file gives 6 parts of 1 MiB.
                long partNum = (fileLen + partSize - 1) / partSize;
                if (partNum > MAX_PART_NUM)
                {
                    // Spreads the parts across at most MAX_PART_NUM. For example, 20000 one-MiB
                    // parts give (20000 + 9999) / 10000 = 2, so the parts become 2 MiB and there
                    // are 10000 of them.
                    partSize = (partNum + MAX_PART_NUM - 1) / MAX_PART_NUM * 1024 * 1024;
                    partNum = (fileLen + partSize - 1) / partSize;
                }
                UploadOnePart[] pool = new UploadOnePart[POOL_SIZE];//线程池
                Thread[] threadPool = new Thread[POOL_SIZE];//线程池

                completeMultiUploadRequest.SetPartNumberAndETag(recorderInfo.FinishParts);

                using (FileStream stream = FileUtil.getFileInputStream(req.FilePath))
                {
                    // Hashing reads the stream to its end; the parts themselves are read from
                    // FilePath by each UploadPartRequest, not from this stream.
                    string hash = GetStreamMd5(stream);
                    recorderInfo.ObjectName = hash;
                    // Resumes from the byte offset saved after the last finished part; for a new
                    // upload this is the recorder's initial value.
                    long bytesWrite = recorderInfo.Offset;//当前已写字节
                    int i = 0;
                    //已经上传的最大分块编号
                    int currPartNum = recorderInfo.FinishParts.Any() ? recorderInfo.FinishParts.Keys.Max() : 0;

                    long bytesWriteTotal = stream.Length;
                    long bytesWriteRemain = bytesWriteTotal - bytesWrite;
                    // Starting percentage for a resumed upload; for example, 3 MiB written of 10
                    // MiB leaves 7, giving 100 - 70 = 30.
                    int bytesWritePercent = bytesWrite > 0 ? 100 - (int)((double)bytesWriteRemain / bytesWriteTotal * 100) : 0;

                    ProcessChanged?.Invoke(this, new UploadRecorderArgs(req.UploadId, string.Empty, string.Empty, req.Title
                        , req.FilePath, bytesWritePercent, "")); //上传进度

                    // Each pass is one round: start up to POOL_SIZE part threads, then join them
                    // in order. Cancellation is checked only between rounds.
                    while (bytesWriteRemain > 0 && !req.CancellationToken.IsCancellationRequested)
                    {
                        long fileOffset = bytesWrite;
                        long partToUpload = bytesWriteRemain;

                        // Part numbers continue after the highest saved one. With 7 parts already
                        // saved, round i = 1 uses parts 18 to 27.
                        int currTotalPartNum = currPartNum + i * POOL_SIZE;
                        for (int j = 0; j < POOL_SIZE; j++)
                        {
                            // Stops starting threads once the next offset reaches the end of the
                            // file, so the last round may start fewer than POOL_SIZE.
                            if (partToUpload <= 0)
                            {
                                break;
                            }
                            UploadPartRequest uploadPartRequest = new UploadPartRequest(
                                bucket, key, currTotalPartNum + j + 1, uploadId, req.FilePath, fileOffset, partSize);
                            pool[j] = new UploadOnePart(cosXml, uploadPartRequest);
                            ThreadStart ts = new ThreadStart(pool[j].UploadPartResult);
                            threadPool[j] = new Thread(ts);
                            threadPool[j].Start();
                            fileOffset += partSize;
                            partToUpload = fileLen - fileOffset;
                        }
                        for (int j = 0; j < POOL_SIZE; j++)
                        {
                            // Stops joining once all bytes are counted, which matches the number
                            // of threads started in a short final round.
                            if (bytesWriteRemain <= 0)
                            {
                                break;
                            }
                            // Threads are joined in start order, so parts are recorded in
                            // ascending number even if they finish out of order.
                            threadPool[j].Join();
                            // UploadOnePart keeps any exception instead of letting it escape its
                            // thread, so it is rethrown here on the calling thread. Parts after
                            // the failed one in this round are not recorded.
                            if (pool[j].partException != null)
                            {
                                //上传失败，包括了暂停的时候也是会出异常退出来的
                                throw pool[j].partException;
                            }
                            //成功的更新记录
                            bytesWrite += partSize;
                            // bytesWrite grows by a full partSize even for a shorter final part,
                            // so this can drop below zero, which still counts as finished.
                            bytesWriteRemain = bytesWriteTotal - bytesWrite;

                            int currPartNumber = currTotalPartNum + j + 1;
                            completeMultiUploadRequest.SetPartNumberAndETag(currPartNumber, pool[j].Result.eTag);

                            recorderInfo.Offset = bytesWrite;
                            recorderInfo.RemainderSize = bytesWriteRemain;
                            recorderInfo.FinishParts.Add(currPartNumber, pool[j].Result.eTag);
                            // Saving after every part means an interruption loses at most the
                            // parts of the current round.
                            req.Recorder.saveRecorderInfo(recorderInfo);
                            // For example, 4 MiB written of 10 MiB leaves 6, giving 100 - 60 = 40;
                            // 100 is reported once nothing remains.
                            var bytesWriteOut = bytesWriteRemain > 0 ? 100 - (int)((double)bytesWriteRemain / bytesWriteTotal * 100) : 100;//最后要漏出100%
                            ProcessChanged?.Invoke(this, new UploadRecorderArgs(req.UploadId, string.Empty, string.Empty, req.Title
                                                                     , req.FilePath, bytesWriteOut, "")); //上传进度
                        }
                        i += 1;
                    }
                    if (bytesWriteRemain <= 0)
                    {
                        //操作成功一定要删除恢复上传文件,不删除不能再次正常上传
                        req.Recorder.deleteRecorder();
                        //同步请求，文件大于1M的情况合并文件必须使用
                        cosXml.CompleteMultiUpload(completeMultiUploadRequest);
                    }
                    else if (req.CancellationToken.IsCancellationRequested)
                    {
                        // The recorder is removed and the COS multipart upload aborted, so a later
                        // call for this file starts from the beginning.
                        req.Recorder.deleteRecorder();
                        // 暂停成断点续传,删除本地文件，会话要从新获取，不删除要再次让跳转到下个任务
                        cosXml.AbortMultiUpload(new AbortMultipartUploadRequest(bucket, key, uploadId));
                        // Surfaces the cancellation to the caller as an
                        // OperationCanceledException.
                        req.CancellationToken.ThrowIfCancellationRequested();
                    }
                    else
                    {
                        throw new MivivelException("文件未传输完成");
                    }
                }
            }
            catch (CosClientException e)
            {
                // COS client and server errors, including those rethrown from part threads, are
                // wrapped with the caller's upload id; other exceptions, such as cancellation,
                // pass through unchanged.
                throw new MivivelException(String.Format("Upload video fragment fail. ClientErrorMessage:{0},RequestId:{1}", e.Message, req.UploadId));
            }
            catch (CosServerException e)
            {
                throw new MivivelException(String.Format("Upload video fragment fail. ServerErrorMessage:{0},RequestId:{1}", e.Message, req.UploadId));
            }
        }
        /// <summary>
        /// Hashes from the stream's current position to its end and returns uppercase hex with the
        /// dashes removed.
        /// </summary>
        private string GetStreamMd5(Stream stream)
        {
            //计算MD5 Start
            MD5CryptoServiceProvider hashProvider = new MD5CryptoServiceProvider();
            string hash = BitConverter.ToString(hashProvider.ComputeHash(stream)).Replace("-", "");
            //计算MD5 End
            return hash;
        }

        /// <summary>
        /// Runs one part upload on its own thread. After Join, either Result is set or
        /// partException holds the failure.
        /// </summary>
        private class UploadOnePart
        {
            private CosXml CosXml;
            private UploadPartRequest Req;
            public Exception partException;
            public UploadPartResult Result { get; set; }

            public UploadOnePart(CosXml cosXml, UploadPartRequest req)
            {
                this.CosXml = cosXml;
                this.Req = req;
            }

            public void UploadPartResult()
            {
                try
                {
                    Result = CosXml.UploadPart(Req);
                }
                catch (Exception ex)
                {
                    partException = ex;
                }
            }
        }

        /// <summary>
        /// Extends ApplyUploadRequest, so the same object sent to ApplyUploadSync with MediaName
        /// and MediaType also carries the local file, recorder, title and cancellation token
        /// through the upload. MediaType is the extension without its dot, such as "mp4".
        /// </summary>
        private class VodUploadRequest : ApplyUploadRequest
        {
            public string UploadId { get; set; }

            public string Title { get; set; }

            public string FilePath { get; set; }

            public UploadRecorder Recorder { get; set; }

            public CancellationToken CancellationToken { get; set; }
        }
    }
}

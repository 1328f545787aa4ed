/*
 * Chooses an upload backend in Initialize: Netease, Tencent, or the custom client when no provider
 * matches. It publishes that backend's record directory in Config.RecorderFileDic and relays its
 * progress events. Saving a video first stores the metadata: new or replaced files get a local
 * JSON .tmp file, and metadata-only edits go to the server through SaveModifyAsync. Upload then
 * moves the file on a background task, serialized per file path by a shared lock object and
 * cancellable through a token source kept per path. GetUploadList resumes uploads from record
 * files left in the record directory. Initialize has to run before the upload and record methods.
 */
using System;
using Alsaren.IUS.Common;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Network.Transfer;
using Alsaren.miviVel.Protocol;
using Alsaren.miviVel.Protocol.Infrastructures;
using Alsaren.miviVel.Protocol.Infrastructures.OrderForms;
using Alsaren.miviVel.Protocol.Messages;
using Alsaren.miviVel.Protocol.Messages.Client;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using miviVel.Video.Management.Helpers;
using miviVel.Video.Management.Utilities.CustomUploader;
using miviVel.Video.Management.Models;
using System.Threading.Tasks;
using miviVel.Video.Management.Utilities;
using miviVel.Video.Management.Views;
using System.Threading;
using miviVel.Video.Management.Utilities.miviVelUploader;

namespace miviVel.Video.Management.Managers
{
    public class VideoInfoManager : IVideoInfoManager
    {

        private IUploadVideoClient _uploadVideoClient;
        /// <summary>
        /// Maps a file path to the token source of its latest Upload call; StopTrans cancels
        /// through this entry.
        /// </summary>
        private Dictionary<string, CancellationTokenSource> _transDic = new Dictionary<string, CancellationTokenSource>();

        public event EventHandler<UploadRecorderArgs> UploadFinished;

        public event EventHandler<UploadRecorderArgs> ProcessChanged;

        public event EventHandler<UploadRecorderArgs> CreateUploadInfoChanged;

        public VideoInfoManager()
        {
        }
        private IUploadVideoClient CreateCustomClient()
        {
            // Records for this client go under BaseDirectory/CustomRecorder/<account>, while the
            // cloud clients use BaseDirectory/recorder/<account>. Switching providers therefore
            // changes which pending records GetUploadList finds.
            var credentials = new Credentials(Config.VideoSettingInfo.AppKey, Config.VideoSettingInfo.AppSecret);
            CustomCloudClient client = new CustomCloudClient(Config.VideoSettingInfo.Url, credentials, new ClientConfiguration(5000));
            // With no logged-in profile, "UnKnow" becomes the account folder, so uploads without a
            // login share one record directory.
            string id = AppManager.Instance.GetManager<ILoginManager>()?.ProfileOfLastLogin?.AccountName ?? "UnKnow";
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CustomRecorder", id);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            client.Id = id;
            client.UploadRecorderDic = path;
            return client;
        }
        public void Initialize()
        {
            if (!string.IsNullOrWhiteSpace(Config.VideoSettingInfo?.StorageProvider))
            {
                // Matching ignores case, so "netease" or "TENCENT" both select a cloud client. Any
                // other non-empty provider value falls through to the custom client, just like a
                // blank one.
                if (Config.VideoSettingInfo.StorageProvider.Equals("Netease", StringComparison.InvariantCultureIgnoreCase))
                {
                    _uploadVideoClient = CreateWyCloudClient();
                }
                else if (Config.VideoSettingInfo.StorageProvider.Equals("Tencent", StringComparison.InvariantCultureIgnoreCase))
                {
                    _uploadVideoClient = CreateTxCloudClient();
                }

            }
            // 第三方网盘路径未设置时，使用内部上传方式
            if (_uploadVideoClient == null)
            {
                _uploadVideoClient = CreateCustomClient();
            }
            // StopTrans and GetUploadList read this shared setting, not the client, so it has to
            // match the client chosen above.
            Config.RecorderFileDic = _uploadVideoClient.UploadRecorderDic;
            // This subscription is removed again in Dispose.
            _uploadVideoClient.ProcessChanged += OnProcessChanged;

        }

        private IUploadVideoClient CreateWyCloudClient()
        {
            var credentials = new Credentials(Config.VideoSettingInfo.AppKey, Config.VideoSettingInfo.AppSecret);
            var url = Config.VideoSettingInfo.Url;
            WYCloudClient client = new WYCloudClient(credentials, new ClientConfiguration(30000));
            string id = AppManager.Instance.GetManager<ILoginManager>()?.ProfileOfLastLogin?.AccountName ?? "UnKnow";
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "recorder", id);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            client.Id = id;
            client.UploadRecorderDic = path;
            return client;
        }

        private IUploadVideoClient CreateTxCloudClient()
        {
            TXCloudClient client = new TXCloudClient(new Credentials(Config.VideoSettingInfo.AppKey, Config.VideoSettingInfo.AppSecret),
                new ClientConfiguration(30000));

            string id = AppManager.Instance.GetManager<ILoginManager>()?.ProfileOfLastLogin?.AccountName ?? "UnKnow";
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "recorder", id);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            client.Id = id;
            client.UploadRecorderDic = path;
            return client;
        }

        public async Task<bool> UploadRecorderAsync(string uploadId, string filePath, string videoTitle, string videoDescription, byte[] poster, string videoPath, VideoPermissions videoPermission, IEnumerable<VideoLinkItemInfo> checkedItems, string videoId, List<VideoCategoryModel> videoCategorys, CurrencyType currencyType, float price, string creatorId = "", List<VideoCategoryModel> videoSecoundCategorys = null)
        {
            // A call needs either an existing videoId (a metadata edit) or a file path (a new
            // upload); with both blank nothing is saved and false is returned.
            if (string.IsNullOrWhiteSpace(videoId) && string.IsNullOrWhiteSpace(filePath))
            {
                return false;
            }
            var save = await SaveVideoInfoAsync(videoTitle, videoDescription, poster, videoPath, videoPermission, checkedItems,
                videoId, videoCategorys, currencyType, price, creatorId, videoSecoundCategorys);
            // The transfer starts only after the metadata is saved. Upload returns immediately, so
            // the returned value reflects only the save, not the transfer.
            if (save && !string.IsNullOrEmpty(filePath))
            {
                Upload(uploadId, videoTitle, filePath, creatorId);
            }

            return save;
        }

        public  void Upload(string uploadId, string title, string filePath, string creatorId = "")
        {
            CancellationTokenSource cts = new CancellationTokenSource();
            // The token passed to Task.Run only prevents a task that has not started yet. Stopping
            // a transfer already running depends on UploadVideo watching cts.Token.
            var task = Task.Run(() =>
            {
                try
                {
                    // Two uploads of the same path run one after another. GetMediaTimeLenSecond
                    // takes the same lock, so reading a duration also waits for a running upload
                    // of that file.
                    var locker = GetLocker(filePath);
                    lock (locker)
                    {
                        var uploadInfo = _uploadVideoClient.UploadVideo(uploadId, title, filePath, cts.Token);
                        // UploadFinished fires only when the client returns a play URL, with
                        // progress reported as 100; a null result or empty URL ends the task
                        // silently.
                        if (uploadInfo != null && !string.IsNullOrEmpty(uploadInfo.PlayVideoUrl))
                        {
                            UploadFinished?.Invoke(this, new UploadRecorderArgs(uploadId, uploadInfo.Vid, uploadInfo.PlayVideoUrl, title, filePath, 100, creatorId));
                        }
                    }
                }
                catch (System.Net.WebException ex)
                {
                    // Connection failures and timeouts show a hint to the user. Every exception is
                    // logged and none is rethrown, so the task itself always completes normally.
                    if (ex.Status == System.Net.WebExceptionStatus.ConnectFailure)  // 连接失败，取消本次上传
                    {
                        AppManager.Instance.GetManager<IUIManager>().ShowHintMessage("ConnectFailure");
                    }
                    if (ex.Status == System.Net.WebExceptionStatus.Timeout)// 连接超时
                    {
                        AppManager.Instance.GetManager<IUIManager>().ShowHintMessage("ConnectTimeout");
                    }
                    Logger.WriteLineError(ex.ToString());
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError(ex.ToString());
                }
            }, cts.Token);

            // For a path already present, the previous transfer's token source is cancelled and
            // replaced by the new one.
            if (!_transDic.ContainsKey(filePath))
            {
                _transDic.Add(filePath, cts);
            }
            else {
                _transDic[filePath]?.Cancel();
                _transDic[filePath] = cts;
            }
        }

        public void StopTrans(string filePath)
        {
            try
            {
                if (_transDic.ContainsKey(filePath))
                {
                    _transDic[filePath]?.Cancel();
                    // The record file is named by the MD5 of the file path plus ".txt" inside
                    // Config.RecorderFileDic. It is deleted only when the path was passed to
                    // Upload earlier in this session.
                    var path = System.IO.Path.Combine(Config.RecorderFileDic, EncryptHelper.ToMD5(filePath) + ".txt");
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }
                    
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"StopTrans failed filePath:{filePath} error:{ex}");
            }
        }

        /// <summary>
        /// 获取app下载缓存文件列表
        /// </summary>
        public  void GetUploadList()
        {
            if (!Directory.Exists(Config.RecorderFileDic))
            {
                return;
            }
            // Each readable record starts a new upload with a fresh GUID as its upload id and an
            // empty creator id. The upload is then announced through CreateUploadInfoChanged with
            // progress 0.
            var fileArr = Directory.GetFiles(Config.RecorderFileDic);
            if (fileArr == null || fileArr.Length < 1)
            {
                return;
            }
            foreach (var np in fileArr)
            {
                try
                {
                    var recorder = UploadRecorder.GetRecorderInfo(np);
                    // Unreadable records are skipped, and an exception on one file is logged
                    // without stopping the loop over the rest.
                    if (recorder == null)
                    {
                        continue;
                    }
                    string uploadId = Guid.NewGuid().ToString();
                    Upload(uploadId, recorder.Title, recorder.FilePath);
                    OnCreateUploadInfoChanged(new UploadRecorderArgs(uploadId, string.Empty, string.Empty, recorder.Title, recorder.FilePath, 0, ""));
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError($"GetUploadList failed :{ex}");
                }
            }
        }

        /// <summary>
        /// 对视频信息进行保存操作
        /// </summary>
        private async Task<bool> SaveVideoInfoAsync(string videoTitle, string videoDescription, byte[] poster, string videoPath, VideoPermissions videoPermission, IEnumerable<VideoLinkItemInfo> checkedItems, string videoId, List<VideoCategoryModel> videoCategorys, CurrencyType currencyType, float price, string creatorId = "", List<VideoCategoryModel> videoSecoundCategorys = null)
        {
            var localStorageId = AppManager.Instance.GetManager<ILoginManager>()?.ProfileOfLastLogin?.AccountName ?? "UnKnow";
            var tempFileDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "tmp", localStorageId);
            // The temp file name is the MD5 of the video path plus ".tmp", under
            // BaseDirectory/tmp/<account>.
            var videoTempPath = Path.Combine(tempFileDir, EncryptHelper.ToMD5(videoPath) + ".tmp");

            // Size is in whole megabytes by integer division: 5,500,000 bytes / 1024 = 5371, then
            // / 1024 = 5. A blank videoPath gives 0 without touching the file system.
            var videoModel = new UploadVideoModel()
            {
                Id = videoId,
                VideoCategorys = videoCategorys,
                VideoSecoundCategorys = videoSecoundCategorys,
                CreateTime = DateTime.Now,
                UpdateTime = DateTime.Now,
                IsDeleted = false,
                Title = videoTitle,
                PosterBytes = poster,
                Size = string.IsNullOrWhiteSpace(videoPath) ? 0 : Convert.ToInt32(new FileInfo(videoPath).Length / 1024 / 1024),
                Description = videoDescription,
                Importance = VideoImportance.Default,
                CreatorId = creatorId,
            };
            videoModel.Permissions = videoPermission;
            // Link-based permissions attach the checked link items, TimeCost adds price and
            // currency as well, and VipCost sets price and currency without links. Each case then
            // jumps to AllPublic for the actual save. A permission value not listed here returns
            // false without saving.
            switch (videoPermission)
            {
                case VideoPermissions.Privately:
                case VideoPermissions.VisitWithLink:
                case VideoPermissions.SharedWithAuthorized:
                    {
                        videoModel.VideoLinkItems = checkedItems?.ToList();
                        goto case VideoPermissions.AllPublic;
                    }
                case VideoPermissions.TimeCost:
                    {
                        videoModel.VideoLinkItems = checkedItems?.ToList();
                        videoModel.Price = price;
                        videoModel.CurrencyType = currencyType;
                        goto case VideoPermissions.AllPublic;
                    }
                case VideoPermissions.VipCost:
                    {
                        videoModel.CurrencyType = currencyType;
                        videoModel.Price = price;
                        goto case VideoPermissions.AllPublic;
                    }
                case VideoPermissions.AllPublic:
                    {
                        // 只更新视频信息
                        if (string.IsNullOrWhiteSpace(videoId) || !string.IsNullOrEmpty(videoPath))
                        {
                            // This branch covers a new video (no id) or a replaced file. The
                            // duration is read from disk and the model is written to the temp JSON
                            // file, and true is returned without contacting the server.
                            videoModel.Duration = GetMediaTimeLenSecond(videoPath);
                            if (!Directory.Exists(tempFileDir))
                            {
                                Directory.CreateDirectory(tempFileDir);
                            }
                            System.IO.File.WriteAllText(videoTempPath, videoModel.ToJson(Newtonsoft.Json.Formatting.None));
                            Logger.WriteLineInfo("VideoInfoManager-Duration:" + videoModel.Duration.ToString());
                        }
                        else
                        {
                            // An existing video with no new file is edited on the server only;
                            // category lists become id lists, and a null secondary list is passed
                            // on as null.
                            return await SaveModifyAsync(videoId, videoTitle, poster, videoDescription, videoModel.Importance, videoModel.Permissions, videoModel.VideoLinkItems, videoCategorys.Select(x => x.Id).ToList(), currencyType, price, videoModel.CreatorId, videoSecoundCategorys?.Select(x => x.Id).ToList());
                        }
                    }
                    return true;
                default: return false;
            }
        }

        /// <summary>
        /// 修改视频信息
        /// </summary>
        public async Task<bool> SaveModifyAsync(string id, string title, byte[] poster, string description, VideoImportance importance, VideoPermissions permissions, List<VideoLinkItemInfo> videoLinkItems, List<string> videoCategoryIds, CurrencyType currencyType, float price, string creatorId, List<string> videoSecoundCategoryIds = null)
        {
            try
            {
                // The poster is uploaded first; a null or empty poster gives an empty URL. Any
                // failure here or in the server call returns false.
                string posterUrl = await UploadFileToStorageServer(poster);

                await AppManager.Instance.GetManager<IvCloudClientManager>().UploadVideo(id, title, posterUrl, 0, description,
                    null, importance, permissions, DateTime.Now, DateTime.Now, videoLinkItems, videoCategoryIds, currencyType, price, creatorId, videoSecoundCategoryIds);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"SaveModifyAsync failed :{ex}");
                return false;
            }

            return true;
        }

        public async Task<string> UploadFileToStorageServer(byte[] bytes)
        {
            // The storage target comes from the client manager's current UploadInfo, and the file
            // token returned by the upload serves as the poster URL.
            if (bytes != null && bytes.Length > 0)
            {
                var miviVelClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();
                var storageInfo = miviVelClientManager.UploadInfo;
                string fileToken = await Alsaren.miviVel.Common.Storage.UploadHelper.UploadFileAsync(storageInfo, bytes, null);
                Logger.WriteLineInfo($"StorageType:{storageInfo},UploadFileToStorageServer,file token:{fileToken}");
                return fileToken;
            }
            return string.Empty;
        }

        private void OnProcessChanged(object sender, UploadRecorderArgs e)
        {
            ProcessChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// Static, so every instance shares these locks. Entries are kept, giving each path one
        /// stable lock object that both uploads and duration reads use.
        /// </summary>
        private static Dictionary<string, Object> _videoLocks = new Dictionary<string, Object>();
        private object GetLocker(string path)
        {
            Object locker = null;
            // Holding the dictionary lock makes the check-and-add atomic, so two threads asking
            // for the same new path get the same lock object.
            lock (_videoLocks)
            {
                if (_videoLocks.ContainsKey(path))
                {
                    _videoLocks.TryGetValue(path, out locker);
                }
                else
                {
                    locker = new object();
                    _videoLocks.Add(path, locker);
                }
            }
            return locker;
        }

        public int GetMediaTimeLenSecond(string path)
        {

            try
            {
                var locker = GetLocker(path);
                lock (locker)
                {
                    // Creates the Shell32 Shell COM object from its class id so the file's details
                    // can be read through Explorer's folder view.
                    Type shellAppType = Type.GetTypeFromCLSID(Guid.Parse("13709620-C279-11CE-A49E-444553540000"));
                    Shell32.Shell shell = (Shell32.Shell)Activator.CreateInstance(shellAppType);
                    // The path is split at its last backslash into folder and file name. A path
                    // without a backslash gives LastIndexOf -1, Substring throws, and the catch
                    // returns 0.
                    Shell32.Folder srcFold = shell.NameSpace(path.Substring(0, path.LastIndexOf(@"\")));
                    Shell32.FolderItem srcFile = srcFold.ParseName(path.Substring((path.LastIndexOf(@"\") + 1)));

                    // 为适应Win10系统处理
                    string fileLengthTime;
                    // Which details column is read depends on the OS major version: 27 from
                    // version 6 on, 21 below it.
                    if (Environment.OSVersion.Version.Major >= 6)
                    {
                        fileLengthTime = srcFold.GetDetailsOf(srcFile, 27);
                    }
                    else
                    {
                        fileLengthTime = srcFold.GetDetailsOf(srcFile, 21);
                    }

                    string[] allTime = fileLengthTime.Split(':');
                    // The detail text must be hours:minutes:seconds, so "01:02:03" gives 3600 +
                    // 120 + 3 = 3723. Empty or differently shaped text throws and ends up as 0.
                    return Int32.Parse(allTime[0]) * 3600 + Int32.Parse(allTime[1]) * 60 + Int32.Parse(allTime[2]);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"GetMediaTimeLenSecond error:{ex}");
                return 0;
            }
        }

        public void Dispose()
        {
            // This only unsubscribes from the client's progress event; transfers that are running
            // keep going.
            if (_uploadVideoClient != null)
                _uploadVideoClient.ProcessChanged -= OnProcessChanged;
        }

        protected virtual void OnCreateUploadInfoChanged(UploadRecorderArgs e)
        {
            CreateUploadInfoChanged?.Invoke(this, e);
        }
    }
}

/*
 * Keeps one TCP client connection (a ClientLeaf) to the video server and turns video, category,
 * user, class and best-case operations into request messages sent over it, mapping the replies
 * into view models. The Leaf property is the only place the connection is swapped: its setter
 * unhooks and closes the old leaf, then wires OnMessageArrived and a fresh ConnectionKeeper to the
 * new one. Login stores the credentials and session id that SetAccountDataToMessage later stamps
 * onto requests, and OnOfflined reuses those credentials to reconnect and log in again. A shared
 * lock serializes login, logout, reconnection, notification handling and Dispose, so Leaf is not
 * swapped in the middle of a login. Most operations catch their failures, log them and return an
 * empty, null or false result instead of throwing.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using miviVel.Video.Management.Models;
using miviVel.Video.Management.Utilities;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.IUS.Common.Network.Tcp;
using Alsaren.IUS.Common.Network.Transfer;
using Alsaren.IUS.Common.Utilities;
using Alsaren.miviVel.Common.Storage;
using Alsaren.miviVel.Common.Storage.Upload;
using Alsaren.miviVel.Protocol.Infrastructures;
using Alsaren.miviVel.Protocol.Infrastructures.OrderForms;
using Alsaren.miviVel.Protocol.Initializers;
using Alsaren.miviVel.Protocol.Messages;
using Alsaren.miviVel.Protocol.Messages.Client;
using Alsaren.miviVel.Protocol.Messages.Client.Account;
using Alsaren.miviVel.Protocol.Messages.Client.Chat;
using Alsaren.miviVel.Protocol.Messages.Client.Login;
using Alsaren.miviVel.Protocol.Messages.Client.Storage;
using Alsaren.miviVel.Protocol.Messages.Client.Teaching;
using Alsaren.miviVel.Protocol.Messages.Client.Training;
using Alsaren.miviVel.Protocol.Messages.Client.Training.Video;
using Alsaren.miviVel.Protocol.Messages.Login;
using Alsaren.miviVel.Protocol.Messages.Storage;

namespace miviVel.Video.Management.Managers
{
    /// <summary>
    /// Holds one ClientLeaf at a time; Dispose releases it by setting Leaf to null, which also
    /// stops its keeper.
    /// </summary>
    internal class miviVelClientManager : IvCloudClientManager
    {
        /// <summary>
        /// Raised by OnOfflined before it tries to reconnect, and only when the login manager still
        /// holds a profile from the last login.
        /// </summary>
        public event EventHandler AccountRelogining;

        /// <summary>
        /// Raised by OnOfflined once the automatic login after a successful reconnect returns
        /// LoginStatus.Succeed.
        /// </summary>
        public event EventHandler AccountRelogin;

        /// <summary>
        /// Raised after a ConnectionReplacedNotification has been handled, once the leaf was
        /// rebuilt or dropped and the lock released.
        /// </summary>
        public event EventHandler ConnectionReplaced;

        /// <summary>
        /// Carries the affected account id; raised after the login manager's stored password for
        /// that account was cleared, both for a server notification and for an offline login
        /// refused with PasswordOrAccountError.
        /// </summary>
        public event EventHandler<string> AccountPasswordChanged;

        // vCloud服务器和端口
        public string ServerUrl { get; set; }

        // 心跳间隔 1分钟
        private const int HeartRateTime = 1;

        // 写数据和终端仓连接的保持对象
        private ConnectionKeeper _connectionKeeper;

        // Tcp构造类
        private ITcpCreator _tcpCreator;

        // 用户登录方式
        private LoginSource _loginSource;

        /// <summary>
        /// Session id from the last successful login; GetAccountDataMessage sends it with later
        /// requests, and a failed login leaves the previous value in place.
        /// </summary>
        private string _sessionId;

        // 用户仓对象
        internal ClientLeaf Leaf
        {
            get => _leaf;
            // The old keeper is unhooked and stopped and the old leaf unhooked and closed before
            // the new leaf is stored, so the dropped connection no longer reaches OnOfflined or
            // OnMessageArrived through these handlers after the swap.
            private set
            {
                // Assigning the current leaf again does nothing, so no keeper is restarted and no
                // connection is closed.
                if (_leaf != value)
                {
                    if (null != _leaf)
                    {
                        // The keeper field itself is not cleared; after Leaf is set to null the
                        // stopped keeper stays referenced but no longer hooked to OnOfflined.
                        if (null != _connectionKeeper)
                        {
                            _connectionKeeper.Offlined -= OnOfflined;
                            _connectionKeeper.Stop();
                        }

                        _leaf.MessageArrived -= OnMessageArrived;
                        _leaf.Close();
                    }

                    // Null is allowed: it leaves the manager without a connection, so IsConnected
                    // is false and OnOfflined returns early.
                    _leaf = value;

                    if (null != _leaf)
                    {
                        _leaf.MessageArrived += OnMessageArrived;
                        // Every new leaf gets its own keeper, whose Offlined event drives
                        // OnOfflined and with it the automatic reconnect and re-login.
                        _connectionKeeper = new ConnectionKeeper(Leaf);
                        _connectionKeeper.Offlined += OnOfflined;
                        _connectionKeeper.Start();
                    }
                }
            }
        }

        /// <summary>
        /// 用户仓
        /// </summary>
        private ClientLeaf _leaf;

        /// <summary>
        /// Credentials from the last Login call, kept so OnOfflined can log in again after a
        /// reconnect; both must be non-blank for that to happen.
        /// </summary>
        private string _password;
        private string _accountName;

        /// <summary>
        /// 账号是否连接成功
        /// </summary>
        public bool IsConnected => null != Leaf && Leaf.Online;

        /// <summary>
        /// Set from every converted login reply, failed ones included; used as the account id in
        /// request headers and as the default creator or teacher id.
        /// </summary>
        public string AccountId
        {
            get; set;
        }


        private string _roleType;
        /// <summary>
        /// Role type passed to the constructor; there is no setter, so it stays fixed for the
        /// manager's lifetime.
        /// </summary>
        public string RoleType { get => _roleType; }

        /// <summary>
        /// Guards Leaf swaps, login, logout and the credential fields; C# locks are reentrant, so
        /// OnOfflined can call Login while already holding it on the same thread.
        /// </summary>
        private object _clientLoker = new object();

        /// <summary>
        /// Storage endpoint from the last successful login whose storage query returned a result;
        /// it stays null until then and keeps the old value when a later query gets no reply.
        /// </summary>
        public StorageInfo UploadInfo { get; private set; }

        /// <summary>
        /// If no server is given, the address is read from the ReleaseMivivelServer app setting. The
        /// tag initializer runs before the first ClientLeaf is built, and the constructor connects
        /// at once through the Leaf setter.
        /// </summary>
        public miviVelClientManager(string serverUrl = null, string roleType = null)
        {
            // 入口参数为空，在App config读取服务器和端口信息
            if (String.IsNullOrWhiteSpace(serverUrl))
            {
                // Blank strings count as missing, so an empty or whitespace argument also falls
                // back to this config value.
                serverUrl = System.Configuration.ConfigurationManager.AppSettings["ReleaseMivivelServer"];
            }

            // Stored after the fallback, so it shows the address actually used.
            ServerUrl = serverUrl;

            _roleType = roleType;
            // One creator is shared by every leaf this manager builds, so each reconnect targets
            // the same server address.
            _tcpCreator = new TcpCreator(serverUrl);

            // 初始化变量
            ClientTagsInitializer.Initialize();

            // Built in single mode with a fresh id context; each later rebuild in this class uses
            // the same arguments.
            Leaf = new ClientLeaf(new LeafIdContext(),
                LeafMode.Single, _tcpCreator);

            // Assigning replaces whatever delegate UploadHelper held before, so the most recently
            // constructed manager supplies GetAuthentication.
            UploadHelper.GetAuthorization = GetAuthentication;
        }

        /// <summary>
        /// Blocking request without a try block, so any exception from Send or Convert reaches the
        /// caller; a missing or unconvertible reply gives an empty string.
        /// </summary>
        public string GetStorageServerUrl()
        {
            using (var request = MessagePool.GetMessage<GetStorageServerRequest>())
            {
                SetAccountDataToMessage(request);
                var result = GetStorageServerResult.Convert(ClientLeafExtension.Send(_leaf, request, 10000));
                if (null != result)
                {
                    return result.ServerUrl;
                }
            }

            return string.Empty;
        }
        /// <summary>
        /// Runs when the keeper reports the connection lost: it announces the relogin, builds a
        /// fresh leaf, and only when that leaf is online and a last-login profile plus stored
        /// credentials exist does it log in again with the stored source and the profile's client
        /// id. If the new leaf does not connect, the old offline leaf stays and no login is tried.
        /// </summary>
        private void OnOfflined(object sender, EventArgs eventArgs)
        {
            lock (_clientLoker)
            {
                try
                {
                    // Null means Dispose or a notification dropped the connection on purpose, so
                    // no reconnection is attempted.
                    if (null == Leaf)
                    {
                        return;
                    }

                    Logger.WriteLineInfo("OnOfflined Enter");

                    var loginManager = AppManager.Instance.GetManager<ILoginManager>();

                    if (loginManager.ProfileOfLastLogin != null)
                    {
                        OnAccountRelogining();
                    }

                    TryResetClientLeaf();

                    // Leaf is non-null here because TryResetClientLeaf only ever stores an online
                    // leaf. Example: a user logged in with name "a" and password "p" loses the
                    // link; the new leaf comes online, this check passes and Login("a", "p", ...)
                    // runs again.
                    if (Leaf.Online && loginManager.ProfileOfLastLogin != null && !string.IsNullOrWhiteSpace(_accountName) && !string.IsNullOrWhiteSpace(_password))
                    {
                        var clientId = loginManager.AccountProfileConfig.AccountProfileItem.ClientId;
                        // Login takes the same lock again, which is fine on one thread, and
                        // rewrites _loginSource and the credentials with the values they already
                        // hold.
                        var status = Login(_accountName, _password, _loginSource, clientId);

                        if (LoginStatus.Succeed == status)
                        {
                            OnAccountRelogin();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, such as a missing login manager or profile config, is only
                    // logged; no relogin event fires and Leaf stays as the reset left it.
                    Logger.WriteLineError($"OnOfflined{ex}");
                }
            }
        }

        /// <summary>
        /// 处理顶号通知和密码修改通知
        /// </summary>
        private void OnMessageArrived(object sender, Message e)
        {
            // Each incoming message is tested against both notification kinds; a null from Convert
            // means the message is of some other kind, so ordinary replies fall through both
            // checks.
            var connectionReplacedNotification = ConnectionReplacedNotification.Convert(e);

            if (connectionReplacedNotification != null)
            {
                OnHandleConnectionReplacedNotification();
            }

            var userPasswordChangeNotification = ChangeUserPasswordNotification.Convert(e);

            if (null != userPasswordChangeNotification)
            {
                OnHandleUserPasswordChangedNotification(userPasswordChangeNotification.AccountId);
            }
        }

        /// <summary>
        /// Under the lock, a session logged in with LoginSource.Relogin gets a fresh, not yet
        /// logged-in connection, while any other source loses its connection and with it automatic
        /// reconnection.
        /// </summary>
        private void OnHandleUserPasswordChangedNotification(string accountId)
        {
            lock (_clientLoker)
            {
                if (LoginSource.Relogin == _loginSource)
                {
                    Leaf = new ClientLeaf(new LeafIdContext(), LeafMode.Single, _tcpCreator);
                }
                else
                {
                    Leaf = null;
                }
            }

            // Called after the lock is released, so the login manager and event handlers run
            // without holding it.
            OnAccountPasswordChanged(accountId);
        }

        private void OnAccountPasswordChanged(string accountId)
        {
            // Clears the saved password of that account in the login manager before listeners hear
            // of the change.
            AppManager.Instance.GetManager<ILoginManager>().ChangePassword(accountId, string.Empty);
            AccountPasswordChanged?.Invoke(this, accountId);
        }

        /// <summary>
        /// Same leaf handling as the password case: with LoginSource.Relogin a new leaf replaces
        /// the old one, otherwise Leaf becomes null and OnOfflined stops reconnecting.
        /// </summary>
        private void OnHandleConnectionReplacedNotification()
        {
            lock (_clientLoker)
            {
                if (LoginSource.Relogin == _loginSource)
                {
                    Leaf = new ClientLeaf(new LeafIdContext(), LeafMode.Single, _tcpCreator);
                }
                else
                {
                    Leaf = null;
                }
            }
            ConnectionReplaced?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Builds a replacement leaf with the shared creator and keeps it only when it reports
        /// Online; otherwise it is closed and the current leaf stays in place, still offline.
        /// </summary>
        private void TryResetClientLeaf()
        {
            // 重新连接用户仓
            ClientLeaf newLeaf = new ClientLeaf(new LeafIdContext(), LeafMode.Single, _tcpCreator);

            // 只连接成功了再写Leaf属性
            if (newLeaf.Online)
            {
                // 只有连接值发生变化时才调用Set方法
                Leaf = newLeaf;
            }
            else
            {
                // The unused leaf was never assigned to Leaf, so it has no keeper or handler to
                // remove before closing.
                newLeaf.Close();
            }
        }

        /// <summary>
        /// 登录
        /// </summary>
        public LoginStatus Login(string accountName, string password, LoginSource loginSource, string clientId, bool isOffine = false)
        {
            // Held for the whole exchange so reconnects and notification handlers cannot swap Leaf
            // between the login request and the storage query.
            lock (_clientLoker)
            {
                // Stored before the connection check, so even a login attempted while offline
                // leaves credentials that OnOfflined can use after the next reconnect.
                _loginSource = loginSource;
                _accountName = accountName;
                _password = password;

                // Without an online leaf no request is sent and the method returns UnknownError.
                if (IsConnected)
                {
                    ClientRequestMessage request;
                    // This literal password value selects ClientLoginRequest3, which sends an
                    // empty password plus the free-login token; any other value goes out as
                    // ClientLoginRequest2 with the password itself. Both set Force and send the
                    // executing assembly's version.
                    if (password == "IsSingleLogin")
                    {
                        request = new ClientLoginRequest3
                        {
                            Name = accountName,
                            Password = string.Empty,
                            Source = loginSource,
                            ClientId = clientId,
                            ClientVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString(),
                            Force = true,
                            // 此计算机免登录Token
                            FreeLoginToken = "<FREE_LOGIN_TOKEN>"
                        };
                    }
                    else
                    {
                        request = new ClientLoginRequest2
                        {
                            Name = accountName,
                            Password = password,
                            Source = loginSource,
                            ClientId = clientId,
                            ClientVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString(),
                            Force = true
                        };
                    }

                    // Both request kinds are read back as LoginResult2; a missing or unconvertible
                    // reply leaves result null and ends in UnknownError.
                    var resultBase = ClientLeafExtension.Send(Leaf, request, 10000);

                    var result = LoginResult2.Convert(resultBase);

                    if (null != result)
                    {
                        var sessionId = result.AccountSessionId;
                        // Written before the status check, so a refused login still replaces
                        // AccountId.
                        AccountId = result.AccountId;

                        var loginStatus = result.Status;

                        if (loginStatus == LoginStatus.Succeed)
                        {
                            // Only a successful login stores the session id that later requests
                            // carry in their account data.
                            _sessionId = sessionId;
                            // 获取上传链接
                            var request2 = new GetStorageInfomationRequest();
                            // When this storage query returns nothing, UploadInfo keeps its
                            // earlier value and the node mapping is not initialized again.
                            var result2 = GetStorageInfomationResult.Convert(ClientLeafExtension.Send(Leaf, request2, 10000));

                            if (result2 != null)
                            {
                                this.UploadInfo = new StorageInfo
                                {
                                    StorageType = result2.StorageType,
                                    Url = result2.StorageUrl,
                                    Config = result2.StorageConfig,
                                };

                                // Initializes the shared object-storage node mapping from the
                                // UploadInfo just built.
                                ObjectStorageInfo.NodeMapping.NodeMappingInilization(this.UploadInfo.StorageNodeItems);
                            }

                            Logger.WriteLineInfo("LoginRequest Success - account:" + accountName);

                            var mode = Leaf.Mode;
                            try
                            {
                                // The Leaf setter already hooked this handler; unhooking first keeps
                                // one subscription, so each notification is handled once.
                                Leaf.MessageArrived -= OnMessageArrived;
                                Leaf.MessageArrived += OnMessageArrived;
                            }
                            catch (Exception ex)
                            {
                                Logger.WriteLineError($"Initialize after login sucess ex:{ex}");
                            }
                        }
                        else if (isOffine)
                        {
                            if (loginStatus == LoginStatus.PasswordOrAccountError)
                            {
                                OnAccountPasswordChanged(AccountId);
                            }
                        }

                        // The server's status is returned for every converted reply, success or
                        // not.
                        return result.Status;
                    }
                }

                return LoginStatus.UnknownError;
            }
        }

        /// <summary>
        /// 获取视频设置信息
        /// </summary>
        public async Task<VideoSettingInfo> GetVideoSettingInfoFromServerAsync()
        {
            // Runs the blocking send on the thread pool; returns null when there is no reply, no
            // convertible result or the JSON cannot be parsed, since every exception is caught and
            // logged.
            return await Task.Run(() =>
            {
                VideoSettingInfo result = null;

                try
                {
                    using (var requestModel = MessagePool.GetMessage<GetUploadVideoSettingRequest>())
                    {
                        SetAccountDataToMessage(requestModel);

                        var resultMessage = ClientLeafExtension.Send(Leaf, requestModel, 10000);
                        if (null != resultMessage)
                        {
                            var responseModel = GetUploadVideoSettingResult.Convert(resultMessage);
                            if (null != responseModel)
                            {
                                // SettingInfo arrives as a JSON string and is deserialized into
                                // VideoSettingInfo here.
                                result = JsonConvert.DeserializeObject<VideoSettingInfo>(responseModel.SettingInfo);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError($"GetVideoSettingInfoFromServer Error - exception:{ex}");
                }

                return result;
            });
        }

        /// <summary>
        /// 上传视频文件
        /// </summary>
        public async Task<string> UploadVideo(string id, string title, string poster, int duration,
            string description, string url, VideoImportance importance, VideoPermissions permissions, DateTime createTime, DateTime updateTime,
            List<VideoLinkItemInfo> videoLinkItems, List<string> videoCategoryIds, CurrencyType currencyType, float price, string creatorId = "", List<string> videoSecoundCategoryIds = null)
        {
            // Returns the id from the server's result, or an empty string when there is no result
            // or any exception, for example a null videoLinkItems list failing inside Select.
            return await Task.Run(() =>
            {
                try
                {
                    using (var uploadVideoRequest = MessagePool.GetMessage<UploadVideoRequest4>())
                    {
                        SetAccountDataToMessage(uploadVideoRequest);

                        uploadVideoRequest.Id = id;
                        uploadVideoRequest.Title = title;
                        uploadVideoRequest.PosterToken = poster;
                        uploadVideoRequest.Duration = duration;
                        uploadVideoRequest.Description = description;
                        uploadVideoRequest.Url = url;
                        uploadVideoRequest.Importance = importance;
                        // A null or empty creatorId falls back to the logged-in AccountId.
                        uploadVideoRequest.CreatorId = string.IsNullOrEmpty(creatorId) ? AccountId : creatorId;
                        uploadVideoRequest.Permissions = permissions;
                        // Both timestamps are sent as UTC; GetVideoList converts CreateTime back
                        // to local time when reading.
                        uploadVideoRequest.CreateTime = createTime.ToUniversalTime();
                        uploadVideoRequest.UpdateTime = updateTime.ToUniversalTime();
                        uploadVideoRequest.VideoLinkItemInfoMessages = videoLinkItems.Select(x => new UploadVideoLinkItemInfoMessage
                        {
                            Id = x.Id,
                            Name = x.Name,
                            ItemType = x.ItemType
                        }).ToList();
                        uploadVideoRequest.VideoCategoryIds = videoCategoryIds;
                        // Passed through unchanged, so it is null when the caller omits it.
                        uploadVideoRequest.VideoSecoundCategoryIds = videoSecoundCategoryIds;
                        uploadVideoRequest.CurrencyType = currencyType;
                        uploadVideoRequest.Price = price;

                        var resultBase = ClientLeafExtension.Send(Leaf, uploadVideoRequest, 10000);

                        var result = UploadVideoResult.Convert(resultBase);
                        if (null != result)
                        {
                            return result.Id;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError($"UploadVideo Error - exception:{ex}");
                }

                return string.Empty;
            });
        }

        /// <summary>
        /// 根据视频id获取视频文件
        /// </summary>
        public async Task<UploadVideoModel> GetVideoInfoById(string videoId)
        {
            // Any failure returns a new, empty UploadVideoModel rather than null, so a null check
            // cannot detect a missing video.
            return await Task.Run(() =>
            {
                try
                {
                    using (var request = MessagePool.GetMessage<FindVideoRequest5>())
                    {
                        SetAccountDataToMessage(request);

                        request.Id = videoId;

                        // Uses a timeout value of 20000, twice the value the other requests in
                        // this class pass.
                        var resultBase = ClientLeafExtension.Send(Leaf, request, 20000);

                        var result = FindVideoResult4.Convert(resultBase);

                        if (null != result)
                        {
                            // The model's Id comes from the argument, not the reply; a null
                            // collection in the reply throws inside Select and yields the empty
                            // model instead.
                            return new UploadVideoModel
                            {
                                Id = videoId,
                                Title = result.Title,
                                Description = result.Description,
                                Permissions = result.Permissions,
                                VideoLinkItems = result.VideoLinkItems.Select(x => new VideoLinkItemInfo
                                {
                                    Id = x.Id,
                                    Name = x.Name,
                                    ItemType = x.ItemType,
                                }).ToList(),
                                Poster = result.PosterToken,
                                VideoCategorys = result.VideoCategories.Select(x => new VideoCategoryModel(x.Id, x.Name, x.IsSelected)).ToList(),
                                VideoSecoundCategorys = result.VideoSecoundCategories.Select(x => new VideoCategoryModel(x.Id, x.Name, x.IsSelected)).ToList(),
                                CurrencyType = result.CurrencyType,
                                Price = result.Price
                            };
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError($"GetVideoInfoById Error - exception:{ex}");
                }

                return new UploadVideoModel();
            });
        }

        /// <summary>
        /// 获取视频文件列表
        /// </summary>
        public async Task<ObservableCollection<UploadVideoModel>> GetVideoList(string keyword, int pageIndex, int pageSize)
        {
            // Returns whatever list was built; an exception partway through the loop keeps the
            // items already added.
            return await Task.Run(() =>
            {
                ObservableCollection<UploadVideoModel> list = new ObservableCollection<UploadVideoModel>();
                try
                {
                    using (var request = MessagePool.GetMessage<FindVideosRequest5>())
                    {
                        SetAccountDataToMessage(request);
                        // The user id comes from AppManager's account, not from this manager's
                        // AccountId.
                        var accountId = AppManager.Instance.AccountId;
                        request.UserId = accountId;
                        request.VideoFilter = new FindVideoFilterMessage { Keyword = keyword, PageIndex = pageIndex, PageSize = pageSize };

                        var resultBase = ClientLeafExtension.Send(Leaf, request, 10000);

                        var result = FindVideosResult4.Convert(resultBase);

                        if (null != result && result.VideoMessages != null)
                        {
                            foreach (var item in result.VideoMessages)
                            {
                                string visitInfo = string.Empty;
                                // Seven permission values map to translated labels; `continue` in
                                // the default branch skips the whole item, so videos with any
                                // other permission are left out of the list.
                                switch (item.Permissions)
                                {
                                    case VideoPermissions.Public:
                                        visitInfo = TranslateHelper.Translate("Public");
                                        break;
                                    case VideoPermissions.Private:
                                        visitInfo = TranslateHelper.Translate("Private");
                                        break;
                                    case VideoPermissions.LinkOnlineCourse:
                                        visitInfo = TranslateHelper.Translate("LinkOnlineCourse");
                                        break;
                                    case VideoPermissions.FeeCourse:
                                        visitInfo = TranslateHelper.Translate("FeeCourse");
                                        break;
                                    case VideoPermissions.AdminAvailable:
                                        visitInfo = TranslateHelper.Translate("AdminAvailable");
                                        break;
                                    case VideoPermissions.GuiPei:
                                        visitInfo = TranslateHelper.Translate("GuiPei");
                                        break;
                                    case VideoPermissions.AssignedClass:
                                        visitInfo = TranslateHelper.Translate("VisibleOnlyToTheSelectedClass");
                                        break;
                                    default:
                                        continue;
                                }

                                list.Add(new UploadVideoModel
                                {
                                    Id = item.Id,
                                    Title = item.Title,
                                    Description = visitInfo,
                                    CreateTime = item.CreateTime.ToLocalTime(),
                                    CurrencyType = item.CurrencyType,
                                    Price = item.Price,
                                    IsFee = item.Permissions == VideoPermissions.FeeCourse,
                                    BrowsedUserCount = item.BrowsedUserCount,
                                    Url = item.Url,
                                    CreatorId = item.CreatorId
                                });
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError($"GetVideoList Error - exception:{ex}");
                }

                return list;
            });
        }

        /// <summary>
        /// 删除视频文件
        /// </summary>
        public async Task DeleteVideo(string Id)
        {
            // The reply is not inspected, so the caller gets no success signal; errors are only
            // logged.
            await Task.Run(() =>
            {
                try
                {
                    using (var request = MessagePool.GetMessage<RemoveVideoRequest>())
                    {
                        SetAccountDataToMessage(request);
                        request.Id = Id;

                        ClientLeafExtension.Send(Leaf, request, 10000);
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError($"DeleteVideo Error - exception:{ex}");
                }
            });
        }

        /// <summary>
        /// 获取用户信息的列表
        /// </summary>
        public async Task<List<VideoLinkItemInfo>> GetUserInfoAsync(string keyword, int pageIndex, int pageSize)
        {
            // Maps each user's ApplicationId and ApplicationName into a link item tagged User; no
            // result or any error gives an empty list.
            return await Task.Run(() =>
            {
                try
                {
                    using (var request = MessagePool.GetMessage<GetUsersInfoRequest2>())
                    {
                        SetAccountDataToMessage(request);

                        request.Keyword = keyword;
                        request.PageIndex = pageIndex;
                        request.PageSize = pageSize;

                        var resultBase = ClientLeafExtension.Send(Leaf, request, 10000);

                        var result = GetUsersInfoResult2.Convert(resultBase);

                        if (null != result)
                        {
                            var dataList = new List<VideoLinkItemInfo>();

                            foreach (var item in result.Users)
                            {
                                dataList.Add(new VideoLinkItemInfo
                                {
                                    Id = item.ApplicationId,
                                    Name = item.ApplicationName,
                                    ItemType = VideoLinkItemType.User
                                });
                            }

                            return dataList;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError($"GetUserInfo Error - exception:{ex}");
                }

                return new List<VideoLinkItemInfo>();
            });
        }

        /// <summary>
        /// 获取用户组信息的列表
        /// </summary>
        public async Task<List<VideoLinkItemInfo>> GetUserGroupInfoAsync(string keyword, int pageIndex, int pageSize)
        {
            // Same shape as GetUserInfoAsync, with items tagged UserGroup.
            return await Task.Run(() =>
            {
                try
                {
                    using (var request = MessagePool.GetMessage<GetUserGroupsInfoRequest>())
                    {
                        SetAccountDataToMessage(request);

                        request.Keyword = keyword;
                        request.PageIndex = pageIndex;
                        request.PageSize = pageSize;

                        var resultBase = ClientLeafExtension.Send(Leaf, request, 10000);

                        var result = GetUserGroupsInfoResult.Convert(resultBase);

                        if (null != result)
                        {
                            var dataList = new List<VideoLinkItemInfo>();

                            foreach (var item in result.UserGroups)
                            {
                                dataList.Add(new VideoLinkItemInfo
                                {
                                    Id = item.ApplicationId,
                                    Name = item.ApplicationName,
                                    ItemType = VideoLinkItemType.UserGroup
                                });
                            }

                            return dataList;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError($"GetUserGroupInfo Error - exception:{ex}");
                }

                return new List<VideoLinkItemInfo>();
            });
        }

        /// <summary>
        /// 获取课程信息的列表
        /// </summary>
        public async Task<List<VideoLinkItemInfo>> GetCourseInfoAsync(string keyword, int pageIndex, int pageSize)
        {
            // Same shape again, with items tagged Course.
            return await Task.Run(() =>
            {
                try
                {
                    using (var request = MessagePool.GetMessage<GetCourseInfoRequest2>())
                    {
                        SetAccountDataToMessage(request);

                        request.Keyword = keyword;
                        request.PageIndex = pageIndex;
                        request.PageSize = pageSize;

                        var resultBase = ClientLeafExtension.Send(Leaf, request, 10000);

                        var result = GetCourseInfoResult2.Convert(resultBase);

                        if (null != result)
                        {
                            var dataList = new List<VideoLinkItemInfo>();

                            foreach (var item in result.Courses)
                            {
                                dataList.Add(new VideoLinkItemInfo
                                {
                                    Id = item.ApplicationId,
                                    Name = item.ApplicationName,
                                    ItemType = VideoLinkItemType.Course
                                });
                            }

                            return dataList;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError($"GetCourseInfo Error - exception:{ex}");
                }

                return new List<VideoLinkItemInfo>();
            });
        }

        public async Task<LogoffStatus> LogoutAsync(bool needKeepConnection = false)
        {
            // The logoff sends the name and password from the login manager's last-login profile;
            // without that profile the access throws, is logged, and UnknownError is returned.
            return await Task.Run(() =>
            {
                lock (_clientLoker)
                {
                    try
                    {
                        var loginManager = AppManager.Instance.GetManager<ILoginManager>();
                        using (var request = MessagePool.GetMessage<ClientLogoffRequest>())
                        {
                            SetAccountDataToMessage(request);

                            request.Name = loginManager.ProfileOfLastLogin.AccountName;
                            request.Password = loginManager.ProfileOfLastLogin.AccountPassord;
                            request.Source = _loginSource;

                            var resultBase = ClientLeafExtension.Send(Leaf, request, 10000);

                            var result = LogoffResult.Convert(resultBase);
                            // A converted reply returns its status, but the finally block below
                            // still runs before the method returns.
                            if (null != result)
                            {
                                return result.Status;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLineError($"LogoutAsync ex {ex}");
                    }
                    finally
                    {
                        try
                        {
                            // When set, a fresh leaf replaces the current one after every logoff
                            // attempt, successful or not; the new leaf is not logged in by this
                            // method.
                            if (needKeepConnection)
                            {
                                TryResetClientLeaf();
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteLineError($"KeepConnection failed, ex: {ex}");
                        }
                    }
                    // Reached when the reply is missing or an exception occurred.
                    return LogoffStatus.UnknownError;
                }
            });
        }

        /// <summary>
        /// Returns true on every call.
        /// </summary>
        public bool HasFeature()
        {
            try
            {
                return true;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"HasFeature ex {ex}");
            }

            return false;
        }

        /// <summary>
        /// Setting Leaf to null stops the keeper, unhooks both handlers and closes the connection;
        /// a later Offlined call then finds no leaf and exits.
        /// </summary>
        public void Dispose()
        {
            lock (_clientLoker)
            {
                Leaf = null;
            }
        }

        /// <summary>
        /// Overridable hook that raises AccountRelogining; OnOfflined calls it before rebuilding
        /// the leaf.
        /// </summary>
        protected virtual void OnAccountRelogining()
        {
            AccountRelogining?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Overridable hook that raises AccountRelogin after the automatic login succeeded.
        /// </summary>
        protected virtual void OnAccountRelogin()
        {
            AccountRelogin?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Every category is returned unselected; no result or any error gives an empty list.
        /// </summary>
        public async Task<List<VideoCategoryModel>> GetVideoCategoriesAsync()
        {
            return await Task.Run(() =>
            {
                try
                {
                    using (var request = MessagePool.GetMessage<FindAllVideoCategoriesRequest>())
                    {
                        SetAccountDataToMessage(request);

                        var resultBase = ClientLeafExtension.Send(Leaf, request, 10000);
                        var result = FindVideoCategoriesResult.Convert(resultBase);

                        if (null != result)
                        {
                            var dataList = new List<VideoCategoryModel>();

                            foreach (var item in result.VideoCategories)
                            {
                                dataList.Add(new VideoCategoryModel(item.Id, item.Name, false));
                            }

                            return dataList;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError($"GetUserInfo Error - exception:{ex}");
                }

                return new List<VideoCategoryModel>();
            });
        }

        /// <summary>
        /// Categories for the given categoryId, all unselected; setting CategoryId before the
        /// account data is harmless because SetAccountDataToMessage only touches account fields.
        /// </summary>
        public async Task<List<VideoCategoryModel>> GetAllFullVideoSecoundCategoriesAsync(string categoryId)
        {
            return await Task.Run(() =>
            {
                try
                {
                    using (var request = MessagePool.GetMessage<FindAllFullVideoSecoundCategoriesRequest>())
                    {
                        request.CategoryId = categoryId;

                        SetAccountDataToMessage(request);

                        var resultBase = ClientLeafExtension.Send(Leaf, request, 10000);
                        var result = FindFullVideoCategoriesResult.Convert(resultBase);

                        if (null != result)
                        {
                            var dataList = new List<VideoCategoryModel>();

                            foreach (var item in result.VideoCategories)
                            {
                                dataList.Add(new VideoCategoryModel(item.Id, item.Name, false));
                            }

                            return dataList;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError($"miviVelClientManager GetAllFullVideoSecoundCategoriesAsync exception:{ex}");
                }

                return new List<VideoCategoryModel>();
            });
        }

        /// <summary>
        /// Unlike the Task.Run methods, this awaits SendAsync directly; payment times are converted
        /// to local time and failures leave an empty list.
        /// </summary>
        public async Task<List<PaidUserModel>> GetVideoPaidUsersAsync(string videoId, string keyword, int pageIndex, int pageSize)
        {
            var resultList = new List<PaidUserModel>();

            try
            {
                using (var findVideosRequest = MessagePool.GetMessage<FindVideoPaidUsersRequest>())
                {
                    SetAccountDataToMessage(findVideosRequest);

                    findVideosRequest.Id = videoId;
                    findVideosRequest.Keyword = keyword;
                    findVideosRequest.PageIndex = pageIndex;
                    findVideosRequest.PageSize = pageSize;

                    var resultBase = await ClientLeafExtension.SendAsync(Leaf, findVideosRequest, 10000);

                    var result = FindVideoPaidUsersResult.Convert(resultBase);

                    if (null != result)
                    {
                        foreach (var item in result.UserMessages)
                        {
                            resultList.Add(new PaidUserModel(item.Id, item.Name, item.NickName, item.FullName,
                                item.Phone, item.PaymentTime.ToLocalTime()));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"GetVideoList Error - exception:{ex}");
            }

            return resultList;
        }

        /// <summary>
        /// On exception this returns null rather than an empty list, so callers must handle null as
        /// well as empty.
        /// </summary>
        public async Task<List<BrowsedUserModel>> GetVideoBrowsedUsersAsync(string videoId, string keyword, int pageIndex, int pageSize)
        {
            List<BrowsedUserModel> resultList = new List<BrowsedUserModel>();

            try
            {
                using (var request = MessagePool.GetMessage<FindVideoBrowsedUsersRequest2>())
                {
                    SetAccountDataToMessage(request);

                    request.Id = videoId;
                    request.Keyword = keyword;
                    request.PageIndex = pageIndex;
                    request.PageSize = pageSize;

                    var resultBase = await ClientLeafExtension.SendAsync(Leaf, request, 10000);

                    var result = FindVideoBrowsedUsersResult2.Convert(resultBase);

                    if (null != result)
                    {
                        // Row numbers continue across pages: with pageIndex 2 and pageSize 20 the
                        // first row is numbered 41, which fits a pageIndex that counts from zero.
                        int index = pageIndex * pageSize + 1;
                        foreach (var item in result.UserMessages)
                        {
                            var user = new BrowsedUserModel(index++, item.Id, item.Name, item.NickName, item.FullName, item.Phone, item.Email, item.OnlineMinutes);
                            // A user's group names are joined into one string with a full-width
                            // semicolon.
                            user.UserGroupNames = string.Join("；", item.UserGroupNames);
                            resultList.Add(user);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"GetVideoBrowsedUsersAsync Error:{ex}");
                return null;
            }

            return resultList;
        }

        /// <summary>
        /// Fetches all viewers in one request and numbers them from 1; null on exception, like the
        /// paged variant.
        /// </summary>
        public async Task<List<BrowsedUserModel>> GetVideoAllBrowsedUsersAsync(string videoId)
        {
            List<BrowsedUserModel> resultList = new List<BrowsedUserModel>();

            try
            {
                using (var request = MessagePool.GetMessage<FindVideoAllBrowsedUsersRequest2>())
                {
                    SetAccountDataToMessage(request);

                    request.Id = videoId;

                    var resultBase = await ClientLeafExtension.SendAsync(Leaf, request, 10000);

                    var result = FindVideoBrowsedUsersResult2.Convert(resultBase);

                    if (null != result)
                    {
                        int index = 1;
                        foreach (var item in result.UserMessages)
                        {
                            var user = new BrowsedUserModel(index++, item.Id, item.Name, item.NickName, item.FullName, item.Phone, item.Email, item.OnlineMinutes);
                            user.UserGroupNames = string.Join("；", item.UserGroupNames);
                            resultList.Add(user);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"GetVideoAllBrowsedUsersAsync Error:{ex}");
                return null;
            }

            return resultList;
        }

        public async Task<bool> CreateWonderfulCase(string title,
            string creatorName,
            string posterToken,
            List<string> imageTokens,
            string videoToken,
            TerminalFileType terminalFileType,
            BestCasePermissions permissions,
            string description,
            string category,
            string age,
            GenderType gendertype,
            string bodyPart,
            string conclusion)
        {
            try
            {
                // Created directly rather than taken from MessagePool, and disposed by the using
                // block; the creator id is this manager's AccountId.
                using (var request = new AddShareBestCaseRequest1())
                {
                    request.Title = title;
                    request.CreatorId = this.AccountId;
                    request.CreatorName = creatorName;
                    request.PosterToken = posterToken;
                    request.ImageTokens = imageTokens;
                    request.VideoToken = videoToken;
                    request.FileType = terminalFileType;
                    request.Permissions = permissions;
                    request.Description = description;
                    request.Category = category;
                    request.Age = age;
                    request.GenderType = gendertype;
                    request.BodyPart = bodyPart;
                    request.Conclusion = conclusion;

                    var resultMessage = await ClientLeafExtension.SendAsync(Leaf, request, 10000);
                    // True only when the converted reply equals the OK result; any other reply or
                    // any exception gives false, and exceptions here are not logged.
                    if (ResultMessage.Convert(resultMessage) == (ResultMessage)CCR.OK)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Edits are sent as a one-element ShareBestCases list, and each edit resets the audit
        /// state to NotAudit with an empty explanation.
        /// </summary>
        public async Task<bool> UpdateWonderfulCase(string title,
            string creatorName,
            string posterToken,
            List<string> imageTokens,
            string videoToken,
            TerminalFileType terminalFileType,
            BestCasePermissions permissions,
            string description,
            string category,
            string age,
            GenderType gendertype,
            string bodyPart,
            string conclusion,
            string id)
        {
            try
            {
                using (var request = new ModifyShareBestCaseRequest1())
                {
                    var shareBegstCaseMessage = new ShareBestCaseMessage1();
                    shareBegstCaseMessage.Id = id;
                    shareBegstCaseMessage.Title = title;
                    shareBegstCaseMessage.CreatorId = this.AccountId;
                    shareBegstCaseMessage.CreatorName = creatorName;
                    shareBegstCaseMessage.PosterToken = posterToken;
                    shareBegstCaseMessage.ImageTokens = imageTokens;
                    shareBegstCaseMessage.VideoToken = videoToken;
                    shareBegstCaseMessage.FileType = terminalFileType;
                    shareBegstCaseMessage.Permissions = permissions;
                    shareBegstCaseMessage.Description = description;
                    shareBegstCaseMessage.Category = category;
                    shareBegstCaseMessage.Age = age;
                    shareBegstCaseMessage.GenderType = gendertype;
                    shareBegstCaseMessage.BodyPart = bodyPart;
                    shareBegstCaseMessage.Conclusion = conclusion;
                    shareBegstCaseMessage.AuditExplain = "";
                    shareBegstCaseMessage.AuditState = AuditStateEnum.NotAudit;
                    request.ShareBestCases = new List<ShareBestCaseMessage1>();
                    request.ShareBestCases.Add(shareBegstCaseMessage);

                    var resultMessage = await ClientLeafExtension.SendAsync(Leaf, request, 10000);
                    if (ResultMessage.Convert(resultMessage) == (ResultMessage)CCR.OK)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// A ClientRequestMessage gets the full account block, replacing any existing one; a
        /// DictionaryMessage gets only the account id, and only when it has none yet; other
        /// messages pass through untouched. The same message is returned.
        /// </summary>
        private Message SetAccountDataToMessage(Message message)
        {
            if (message is ClientRequestMessage requestMessage)
            {
                // The cast cannot fail, since GetAccountDataMessage always builds a
                // ClientAccountMessage.
                requestMessage.AccountData = GetAccountDataMessage() as ClientAccountMessage;
            }
            else if (message is DictionaryMessage dictionaryMessage)
            {
                if (GetAccountDataMessage() is ClientAccountMessage accountData && null != dictionaryMessage && string.IsNullOrWhiteSpace(dictionaryMessage.GetAccountId()))
                {
                    dictionaryMessage.SetAccountBaseId(accountData.AccountId);
                }
            }

            return message;
        }

        /// <summary>
        /// Snapshot of the current account fields with nulls replaced by empty strings; before any
        /// login the id, name and session are empty.
        /// </summary>
        private Message GetAccountDataMessage()
        {
            var clientAccountMessage = new ClientAccountMessage()
            {
                AccountId = AccountId ?? string.Empty,
                AccountName = _accountName ?? string.Empty,
                SessionId = _sessionId ?? string.Empty,
                Source = _loginSource
            };
            return clientAccountMessage;
        }

        /// <summary>
        /// Reached through UploadHelper.GetAuthorization; sends the file name and returns the
        /// server's authorization string, or an empty string when no result is converted.
        /// </summary>
        private string GetAuthentication(string fileName)
        {
            try
            {
                string authorization = string.Empty;
                var request = new GetAuthorizationRequest { FileName = fileName };
                var resultBase = ClientLeafExtension.Send(Leaf, request, 10000);

                var result = GetAuthorizationResult.Convert(resultBase);

                if (null != result)
                {
                    authorization = result.Authorization;
                }

                return authorization;
            }
            catch (Exception)
            {
                // Any failure becomes a new Exception with a fixed message; the original exception
                // is not attached to it.
                throw new Exception("get authentication form server error");
            }
        }

        /// <summary>
        /// 获取班级信息的列表
        /// </summary>
        public async Task<List<VideoLinkItemInfo>> GetClassInfoAsync(string keyword, int pageIndex, int pageSize, string creatorId = "")
        {
            // TeacherId defaults to AccountId when creatorId is null or empty; items use each
            // class's Id and Name and are tagged Class, with an empty list on failure.
            return await Task.Run(() =>
            {
                try
                {
                    using (var request = MessagePool.GetMessage<GetClassesRequest>())
                    {
                        SetAccountDataToMessage(request);

                        request.Keyword = keyword;
                        request.PageIndex = pageIndex;
                        request.PageSize = pageSize;
                        request.TeacherId = string.IsNullOrEmpty(creatorId) ? AccountId : creatorId;
                        var resultBase = ClientLeafExtension.Send(Leaf, request, 10000);

                        var result = GetClassesResult.Convert(resultBase);

                        if (null != result)
                        {
                            var dataList = new List<VideoLinkItemInfo>();

                            foreach (var item in result.Classes)
                            {
                                dataList.Add(new VideoLinkItemInfo
                                {
                                    Id = item.Id,
                                    Name = item.Name,
                                    ItemType = VideoLinkItemType.Class
                                });
                            }

                            return dataList;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError($"GetClassnfo Error - exception:{ex}");
                }

                return new List<VideoLinkItemInfo>();
            });
        }
        /// <summary>
        /// True only when the server reports the title exists; no reply, an unconvertible reply or
        /// any exception yields false, so a failed check reads the same as no duplicate.
        /// </summary>
        public async Task<bool> VerifyDuplicateName(string title)
        {
            try
            {
                using (var request = MessagePool.GetMessage<ExistsVideoTitleRequest>())
                {
                    request.Title = title;

                    var resultMessage = await ClientLeafExtension.SendAsync(Leaf, request, 10000);

                    if (resultMessage != null)
                    {
                        return ExistsVideoTitleResult.Convert(resultMessage).Exists;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"miviVelClientManager VerifyDuplicateName ex:{ex}");
            }

            return false;
        }
    }
}

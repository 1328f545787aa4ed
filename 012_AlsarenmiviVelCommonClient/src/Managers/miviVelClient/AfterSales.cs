/*
 * Client-side after-sales operations, built as one request/response step per operation on a shared
 * ClientLeaf. Each operation rents a message from MessagePool inside a using block, fills it,
 * sends it on _leaf, and turns the reply into a bool, an enum, a list or an exception. Patch and
 * printer-driver uploads first push the file through the client manager's MessageCenter to get
 * file tokens, then send a create request that carries those tokens. Server pushes come back
 * through the leaf's MessageArrived handler and are re-raised as the class's typed events.
 * Initialize has to run first, and Dispose unhooks the handlers.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.IUS.Common.Network.Tcp;
using Alsaren.IUS.Common.Network.Transfer;
using Alsaren.miviVel.Common.Client.Common.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.AfterSales;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.AfterSales.Enum;
using Alsaren.miviVel.Common.Storage.Download;
using Alsaren.miviVel.Protocol.Infrastructures;
using Alsaren.miviVel.Protocol.Messages.Client;
using Alsaren.miviVel.Protocol.Messages.Client.AfterSales;
using Alsaren.miviVel.Protocol.Messages.Client.Chat;
using Alsaren.miviVel.Protocol.Messages.Client.Storage;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Managers.miviVelClient
{
    /// <summary>
    /// Client-side after-sales operations over one ClientLeaf: patch and printer-driver uploads,
    /// terminal listing and remarks, remote control, and fan-out of server notifications to typed
    /// events. Initialize must run before any other member, because every request goes through
    /// _leaf and the upload paths use _miviVelClientManager.
    /// </summary>
    class AfterSales : IAfterSales
    {
        /// <summary>
        /// Sent as the creating user on new patches and as the user id on patch, terminal and
        /// remark queries; it is empty until Initialize and again after Dispose.
        /// </summary>
        private string _accountId = "";
        private ClientLeaf _leaf;
        private const string TerminalSDKVersion = "2.11.11";
        /// <summary>
        /// Resolved from AppManager in Initialize; its MessageCenter does the actual file transfer
        /// for UploadPatch, UploadFile and UploadPrinterDrive.
        /// </summary>
        private IvCloudClientManager _miviVelClientManager;
        private IPlatformManager _platformManager;
        /// <summary>
        /// Cached storage server address, filled lazily by the background task in UploadFile the
        /// first time a non-empty value comes back from GetStorageServerUrl.
        /// </summary>
        private string _storageServer;
        /// <summary>
        /// All of these events except OnLeafOnlineChanged are raised only from OnMessageArrived,
        /// with this instance as sender.
        /// </summary>
        public event EventHandler<ApiUpdateArgs> ApiUpdatedEvent;
        public event EventHandler<ProcessChangedArgs> ProcessChangedEvent;
        public event EventHandler<DisconnectArgs> TerminalDisconnectEvent;
        public event EventHandler<ProbeApplicationContentUpdateArgs> ProbeApplicationUpdated;
        public event EventHandler<UpdateTerminalScreenShotArgs> TerminalScreenShotUpdated;
        public event EventHandler<ProbeApplicationContentUpdateArgs> ProbeApplicationSettingUpdated;
        public event EventHandler<ApiUpdateArgs> SystemSettingUpdated;
        public event EventHandler<RemoteMaintenanceResultUpdateArgs> RemoteMaintenanceResultUpdated;
        public event EventHandler<bool> OnLeafOnlineChanged;
        /// <summary>
        /// Binds the instance to an account and a leaf. Calling it twice on the same leaf adds the
        /// handlers twice, so each notification would raise its event twice.
        /// </summary>
        public void Initialize(string accountId, ClientLeaf clientLeaf)
        {
            _accountId = accountId;
            _leaf = clientLeaf;
            // Both handlers are removed again in Dispose; they must be attached before any request
            // is sent so that replies which arrive as notifications are not missed.
            _leaf.MessageArrived += OnMessageArrived;
            _leaf.OnlineChanged += OnLineChanged;
            // The managers are looked up once here, so they must already be registered with
            // AppManager when Initialize runs.
            _miviVelClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
        }
        /// <summary>
        /// Uploads a patch file and registers it on the server. The flow is: check the name, upload
        /// the file (whole or cut into tokens), then send NewPatchRequest3. A duplicate name
        /// returns DuplicatedName before any upload starts. In the whole-file path an empty token
        /// returns UploadFileFailed. Anything else that fails returns UploadPatchFailed.
        /// </summary>
        public UploadPatchResult UploadPatch(PatchInfo patch, Action<double> progress = null, CancellationTokenSource cancelTokenSource =null,bool isNeedCut=false)
        {
            // The name-check request stays rented for the whole method, because every return
            // happens inside this using block.
            using (var request = MessagePool.GetMessage<CheckPatchNameRequest>())
            {
                request.PatchName = patch.PatchName;
                // A reply that converts to DuplicatedNameResult means the name is taken. Any other
                // reply, including a null one, is treated as free and the upload goes ahead.
                if (DuplicatedNameResult.Convert(_leaf.Send(request, 10000)) != null)
                {
                    return UploadPatchResult.DuplicatedName;
                }
                // Large-file path: UploadLargeFile returns a list of tokens, one per stored piece,
                // and CreateLargePatch sends all of them in a single create request.
                if (isNeedCut)
                {
                   var fileTokens=_miviVelClientManager.MessageCenter.UploadLargeFile(patch.FilePath, progress, cancelTokenSource);
                    // A non-empty token list goes straight to registration. If registration then
                    // fails there is no retry, and control falls through to UploadPatchFailed.
                    if (fileTokens.Count()>0)
                    {
                        if (CreateLargePatch(patch, fileTokens))
                        {
                            return UploadPatchResult.Successful;
                        }
                    }
                    else
                    {
                        // An empty token list gets exactly one retry after a 100 ms pause.
                        // Cancellation is checked first, so a cancelled upload is not restarted.
                        Thread.Sleep(100);
                        if (cancelTokenSource != null && cancelTokenSource.IsCancellationRequested)
                        {
                            Logger.WriteLineError("Upload patch cancel");
                            return UploadPatchResult.UploadPatchFailed;
                        }
                       // Second and last attempt. If it is also empty, or registration fails, the
                       // method returns UploadPatchFailed; this path never returns
                       // UploadFileFailed.
                       fileTokens = _miviVelClientManager.MessageCenter.UploadLargeFile(patch.FilePath, progress, cancelTokenSource);
                        if (fileTokens.Count() > 0)
                        {
                            if (CreateLargePatch(patch, fileTokens))
                            {
                                return UploadPatchResult.Successful;
                            }
                        }
                    }
                }
                else
                {
                    // Whole-file path: one token from UploadFile, which also starts a background
                    // request against the storage server.
                    string fileToken = UploadFile(patch.FilePath, progress, cancelTokenSource);
                    if (string.IsNullOrEmpty(fileToken))
                    {
                        return UploadPatchResult.UploadFileFailed;
                    }
                    if (CreatePatch(patch, fileToken))
                    {
                        return UploadPatchResult.Successful;
                    }
                }
                // Reached when creation was rejected, or when both large-file attempts returned no
                // tokens.
                return UploadPatchResult.UploadPatchFailed;
            }
        }

        /// <summary>
        /// Returns the cached storage URL, or asks the server for it when the cache is empty. It
        /// does not write _storageServer itself; the caller in UploadFile stores the value.
        /// </summary>
        private string GetStorageServerUrl()
        {
            // Both null and empty count as not yet known, so a failed earlier lookup is tried
            // again on the next call.
            if (string.IsNullOrEmpty(_storageServer))
            {
                using (var getstorage = MessagePool.GetMessage<GetStorageServerRequest2>())
                {
                    var result = GetStorageServerResult2.Convert(_leaf.Send(getstorage, 10000));
                    if (result != null)
                    {
                        // The fetched URL is returned without caching; UploadFile assigns it to
                        // _storageServer.
                        return result.ServerUrl;
                    }
                }
                // Reached when the reply did not convert, so it returns the same empty or null
                // value that started the lookup.
                return _storageServer;
            }

            return _storageServer;
        }
        /// <summary>
        /// Uploads one file through MessageCenter and returns its token, or null/empty on failure.
        /// The caller gets the token at once. Any follow-up against the storage server runs on a
        /// separate task that nobody awaits.
        /// </summary>
        private string UploadFile(string filePath, Action<double> progress = null, CancellationTokenSource cancelTokenSource = null)
        {
            IAccountManager _accountManager = AppManager.Instance.GetManager<IAccountManager>();
            string fileToken = _miviVelClientManager.MessageCenter.UploadFile(filePath, progress, cancelTokenSource);
            if (!string.IsNullOrEmpty(fileToken))
            {
                // Fire-and-forget task that runs only when a token exists. It resolves the storage
                // server if needed, connects a separate leaf to it and asks for the first block of
                // the new file.
                Task.Run(() =>
                {
                    if (string.IsNullOrEmpty(_storageServer))
                    {
                        _storageServer = GetStorageServerUrl();
                    }
                    // A fresh Isotropic ClientLeaf over TCP to the storage server, separate from
                    // _leaf. It is closed in the finally block whether the request succeeds or
                    // throws.
                    ClientLeaf multimediaClient = new ClientLeaf(new LeafIdContext(), LeafMode.Isotropic, new TcpCreator(_storageServer), null);
                    try
                    {
                        // This message is not wrapped in a using block, unlike the requests sent
                        // on _leaf.
                        var request = MessagePool.GetMessage<DownloadStorageFileRequest>();
                        request.FileToken = fileToken;
                        request.FilePosition = 0;
                        request.BlockSize = 4194304;
                        // The converted reply is held in a local and not read afterwards.
                        var download = DownloadStorageFileResult.Convert(multimediaClient.Send(request, 10000));
                    }
                    catch (Exception ex)
                    {
                        // Exceptions inside the background task are logged and swallowed; the
                        // caller of UploadFile has already returned the token and never sees them.
                        Logger.WriteLineError($"AfterSales UploadFile error:{ex}");
                    }
                    finally
                    {
                        if (multimediaClient != null)
                        {
                            multimediaClient.Close();
                        }
                    }
                });
            }
            // The token is returned whether or not the background task has started.
            return fileToken;
        }
        /// <summary>
        /// Called for every message on _leaf. Each notification converter is tried in turn, and a
        /// non-null result raises the matching event. The checks are independent ifs, so the same
        /// message is offered to every converter.
        /// </summary>
        private void OnMessageArrived(object sender, Message e)
        {
            // Convert returns null when the message is not of this notification type, which is
            // what lets one handler sort all notification kinds.
            var updateApi = UpdateApiNotification.Convert(e);
            if (updateApi != null)
            {
                OnApiUpdatedEvent(new ApiUpdateArgs(updateApi.TerminalId, updateApi.ApiContent, updateApi.Failed));
            }
            var processResult = ProcessNotification.Convert(e);
            if (processResult != null)
            {
                OnProcessChangedEvent(new ProcessChangedArgs(processResult.SenderId, processResult.RunTaskType, processResult.RunTaskStatus, processResult.Detail, processResult.Percent, processResult.FileToken));
            }
            var terminalResult = TerminalForceDisconnectNotification.Convert(e);
            if (terminalResult != null)
            {
                DisconnectArgs args = new DisconnectArgs(terminalResult.TerminalId, terminalResult.Type);
                OnTerminalDisconnectEvent(args);
            }
            var appUpdate = UpdateProbeApplicationNotification.Convert(e);
            if (appUpdate != null)
            {
                OnProbeApplicationUpdatedEvent(new ProbeApplicationContentUpdateArgs(appUpdate.TerminalId, appUpdate.Content, appUpdate.Failed));
            }
            var appScreenShot = UpdateTerminalScreenShotNotification.Convert(e);
            if (appScreenShot != null)
            {
                OnTerminalScreenShotUpdatedEvent(new UpdateTerminalScreenShotArgs(appScreenShot.TerminalId, appScreenShot.FileData, appScreenShot.Failed));
            }
            var appSettingUpdate = UpdateProbeApplicationSettingNotification.Convert(e);
            if (appSettingUpdate != null)
            {
                OnProbeApplicationSettingUpdatedEvent(new ProbeApplicationContentUpdateArgs(appSettingUpdate.TerminalId, appSettingUpdate.Content, appSettingUpdate.Failed));
            }

            var systemSettingUpdate = UpdateSystemSettingNotification.Convert(e);
            if (systemSettingUpdate != null)
            {
                OnSystemSettingUpdatedEvent(new ApiUpdateArgs(systemSettingUpdate.TerminalId, systemSettingUpdate.Content, systemSettingUpdate.Failed));
            }
            // The fourth event argument here is RemoteMaintenanceActionType. The generic result
            // notification further down passes Result in the same position.
            var spv = UpdateRemoteMaintenanceResultNotification.Convert(e);
            if (spv != null)
            {
                OnRemoteMaintenanceResultUpdatedEvent(new RemoteMaintenanceResultUpdateArgs(spv.TerminalId, spv.Content, spv.Failed,spv.RemoteMaintenanceActionType));
            }

            // A generic terminal result notification. Its RemoteMaintenanceType picks which
            // existing event to raise, so listeners see the same events as from the dedicated
            // notifications above.
            var terminalRestartResult =
                TerminalProcessResultNotification.Convert(e);
            if (terminalRestartResult != null)
            {
                // IsSuccess is inverted into the Failed flag that the event args carry. For
                // example, IsSuccess true gives Failed false.
                if (terminalRestartResult.RemoteMaintenanceType == RemoteMaintenanceType.ProbeApplicationUpdate)
                {
                    OnProbeApplicationUpdatedEvent(new ProbeApplicationContentUpdateArgs(terminalRestartResult.TerminalId, terminalRestartResult.Content, !terminalRestartResult.IsSuccess));
                }

                if (terminalRestartResult.RemoteMaintenanceType == RemoteMaintenanceType.ProbeApplicationSetting)
                {
                    OnProbeApplicationSettingUpdatedEvent(new ProbeApplicationContentUpdateArgs(terminalRestartResult.TerminalId, terminalRestartResult.Content, !terminalRestartResult.IsSuccess));
                }

                if (terminalRestartResult.RemoteMaintenanceType == RemoteMaintenanceType.ProbeApplicationScreenShot)
                {
                    OnTerminalScreenShotUpdatedEvent(new UpdateTerminalScreenShotArgs(terminalRestartResult.TerminalId, terminalRestartResult.FileData, !terminalRestartResult.IsSuccess));
                }

                if (terminalRestartResult.RemoteMaintenanceType == RemoteMaintenanceType.SystemSetting)
                {
                    OnSystemSettingUpdatedEvent(new ApiUpdateArgs(terminalRestartResult.TerminalId, terminalRestartResult.Content, !terminalRestartResult.IsSuccess));
                }
                if (terminalRestartResult.RemoteMaintenanceType == RemoteMaintenanceType.RemoteMaintenanceQuery)
                {
                    // Any RemoteMaintenanceType not matched by these five checks raises no event.
                    OnRemoteMaintenanceResultUpdatedEvent(new RemoteMaintenanceResultUpdateArgs(terminalRestartResult.TerminalId, terminalRestartResult.Content, !terminalRestartResult.IsSuccess,terminalRestartResult.Result));
                }
            }
        }

        private void OnRemoteMaintenanceResultUpdatedEvent(RemoteMaintenanceResultUpdateArgs args)
        {
            RemoteMaintenanceResultUpdated?.Invoke(this,args);
        }

        private void OnSystemSettingUpdatedEvent(ApiUpdateArgs apiUpdateArgs)
        {
            SystemSettingUpdated?.Invoke(this, apiUpdateArgs);
        }

        private void OnTerminalScreenShotUpdatedEvent(UpdateTerminalScreenShotArgs updateTerminalScreenShotArgs)
        {
            TerminalScreenShotUpdated?.Invoke(this, updateTerminalScreenShotArgs);
        }

        /// <summary>
        /// Builds a NewPatchRequest3 for a single uploaded file and reports whether the server
        /// answered with CCR.OK. A null reply counts as failure.
        /// </summary>
        private bool CreatePatch(PatchInfo patch, string fileToken)
        {
            // UploadPatch checks the token before calling, so this throw is reached only if that
            // check is bypassed.
            if (string.IsNullOrEmpty(fileToken))
            {
                throw new InvalidOperationException("Store file failed.");
            }
            using (var request = MessagePool.GetMessage<NewPatchRequest3>())
            {
                request.CreateUserId = _accountId;
                request.PatchName = patch.PatchName;
                request.MinVersion = patch.MinVersion;
                request.MaxVersion = patch.MaxVersion;
                request.Description = patch.Description;
                request.FileTokens = new List<string> { fileToken };
                // patch.Size is cast to int here; CreateLargePatch assigns it without the cast.
                request.Size = (int)patch.Size;
                request.IsSonopost = patch.IsSonopost;
                request.SonopostVerson = patch.SonopostVerson;
                // The reply is compared by ResultCode with CCR.OK, not by object.
                var result = ResultMessage.Convert(_leaf.Send(request, 10000));
                return result != null && result.ResultCode == CCR.OK.ResultCode;
            }
        }
        /// <summary>
        /// Same request as CreatePatch, but it carries every token from the large-file upload. An
        /// empty list throws instead of sending.
        /// </summary>
        private bool CreateLargePatch(PatchInfo patch, List<string> fileTokens)
        {
            if (fileTokens.Count()==0)
            {
                throw new InvalidOperationException("Store file failed.");
            }
            using (var request = MessagePool.GetMessage<NewPatchRequest3>())
            {
                request.CreateUserId = _accountId;
                request.PatchName = patch.PatchName;
                request.MinVersion = patch.MinVersion;
                request.MaxVersion = patch.MaxVersion;
                request.Description = patch.Description;
                // The caller's list instance is assigned directly to the request.
                request.FileTokens = fileTokens;
                request.Size =patch.Size;
                request.IsSonopost = patch.IsSonopost;
                request.SonopostVerson = patch.SonopostVerson;
                var result = ResultMessage.Convert(_leaf.Send(request, 10000));
                return result != null && result.ResultCode == CCR.OK.ResultCode;
            }
        }

        /// <summary>
        /// Lists the account's patches whose data matches the keyword. A reply that does not
        /// convert throws InvalidOperationException rather than returning an empty sequence.
        /// </summary>
        public async Task<IEnumerable<PatchInfo>> GetPatches(string keyword)
        {
            using (var request = MessagePool.GetMessage<FindPatchesByUserIdRequest3>())
            {
                request.UserId = _accountId;
                request.Keyword = keyword;
                var result = FindPatchesByUserIdResult3.Convert(await _leaf.SendAsync(request,
                    10000));
                if (result != null)
                {
                    // The projection is a deferred LINQ Select, so PatchInfo objects are built
                    // each time the result is enumerated. CreateTime is converted to local time at
                    // that point.
                    return result.Patches.Select(m => new PatchInfo(m.Id, m.PatchName, m.MinVersion, 
                        m.MaxVersion, m.Description, m.CreateTime.ToLocalTime(),m.Size, m.FileToken, m.IsSonopost, m.SonopostVerson));
                }

                throw new InvalidOperationException("Get Patches failed.");
            }
        }

        /// <summary>
        /// Removes one patch by wrapping its id in a single-element PatchIds array. It returns true
        /// only for an OK result code.
        /// </summary>
        public async Task<bool> RemovePatches(string patchId)
        {
            using (var request = MessagePool.GetMessage<RemovePatchRequest>())
            {
                request.PatchIds = new[] { patchId };
                var result = ResultMessage.Convert(await _leaf.SendAsync(request, 10000));
                return result != null && result.ResultCode == CCR.OK.ResultCode;
            }
        }

        /// <summary>
        /// Sends edited patch metadata for an existing id. Sizes, file tokens and SonopostVerson
        /// are not part of this request.
        /// </summary>
        public async Task<bool> UodatePatchInfoAsync(string id, string patchName, string minVersion, string maxVersion, string description,bool isSonopost)
        {
            using (var request = MessagePool.GetMessage<UpdatePatchInfoRequest>())
            {
                request.Id = id;
                request.PatchName = patchName;
                request.MinVersion = minVersion;
                request.MaxVersion = maxVersion;
                request.Description = description;
                request.IsSonopost = isSonopost;
                var result = ResultMessage.Convert(await _leaf.SendAsync(request, 10000));
                return result != null && result.ResultCode == CCR.OK.ResultCode;
            }
        }

        /// <summary>
        /// Delegates the whole download to DownloadHelper; it does not use _leaf.
        /// </summary>
        public async Task GetFileAsync(string fileToken, string filePath, Action<double> progress = null, CancellationTokenSource cancelTokenSource = null)
        {
           await DownloadHelper.GetFileAsync(fileToken, filePath, progress, cancelTokenSource);
        }

        /// <summary>
        /// Sends raw remote-control parameters to a set of terminals. It maps four known result
        /// codes to RmTerminalStatus, and any other code, or no reply, to UnknownError.
        /// </summary>
        public async Task<RmTerminalStatus> SendRequestAsync(IEnumerable<string> terminalIds, byte[] parameters)
        {
            using (var request = MessagePool.GetMessage<RemoteControlRequest>())
            {
                request.TerminalIds = terminalIds.ToArray();
                request.Parameters = parameters;
                var result = ResultMessage.Convert(await _leaf.SendAsync(request, 10000));
                // The codes are matched by ResultCode in the order written; the first match
                // returns.
                if (result != null)
                {
                    if (result.ResultCode == CCR.NoTerminalsProvider.ResultCode)
                    {
                        return RmTerminalStatus.NoTerminalsProvider;
                    }

                    if (result.ResultCode == CCR.GetUserByRequestFailed.ResultCode)
                    {
                        return RmTerminalStatus.GetUserByRequestFailed;
                    }

                    if (result.ResultCode == CCR.HaveNotReadyTerminal.ResultCode)
                    {
                        return RmTerminalStatus.HaveNotReadyTerminal;
                    }

                    if (result.ResultCode == CCR.OK.ResultCode)
                    {
                        return RmTerminalStatus.Success;
                    }
                }

                return RmTerminalStatus.UnknownError;
            }
        }

        /// <summary>
        /// Tells the server that remote control of a terminal has finished. A non-OK result code
        /// throws InvalidOperationException instead of returning a status.
        /// </summary>
        public async Task RemoteControlCompleteAsync(string terminalId)
        {
            using (var request = MessagePool.GetMessage<RemoteControlCompleteRequest>())
            {
                request.TerminalId = terminalId;
                var resultMessage = ResultMessage.Convert(await _leaf.SendAsync(request, 10000));
                if (resultMessage.ResultCode != CCR.OK.ResultCode)
                {
                    throw new InvalidOperationException("Send complete message failed.");
                }
            }
        }

        /// <summary>
        /// Lists terminals for the account and flattens each entity into a TerminalDetail with its
        /// remark and split version strings. A reply that does not convert gives an empty list.
        /// </summary>
        public async Task<IEnumerable<TerminalDetail>> GetTerminalsAsync()
        {
            using (var request = MessagePool.GetMessage<FindTerminalsBySalesUserRequest4>())
            {
                request.UserId = _accountId;
                var result =
                    FindTerminalsBySalesUserResult4.Convert(await _leaf.SendAsync(request, 10000));
                if (result != null)
                {
                    var list = new List<TerminalDetail>();
                    foreach (var m in result.EntityMessages)
                    {
                        // The remark is copied field by field from the wire message into the
                        // client TerminalRemark type.
                        TerminalRemark remarkInfo = new TerminalRemark()
                        {
                            Country = m.RemarkInfo.Country,
                            Province = m.RemarkInfo.Province,
                            AgentName = m.RemarkInfo.AgentName,
                            HospitalName = m.RemarkInfo.HospitalName,
                            OtherRemark = m.RemarkInfo.OtherRemark
                        };
                        // A missing SoftwareVersion leaves both version fields empty.
                        if (string.IsNullOrEmpty(m.SoftwareVersion))
                        {
                            list.Add(new TerminalDetail(m.Id, m.Name, m.Description, m.TerminalState,
                                m.OrganizationDescription, string.Empty, m.Model, string.Empty,m.IsSonopost, remarkInfo,m.SerialNumber, m.SonopostVerson));
                        }
                        else
                        {
                            string ccaVersion = string.Empty;
                            string cmVersion = string.Empty;
                            // For Sonopost terminals the whole SoftwareVersion string becomes the
                            // first version field, and the second stays empty.
                            if (m.IsSonopost)
                            {
                                ccaVersion = m.SoftwareVersion;
                            }
                            else
                            {
                                // Other terminals carry two parts separated by ';', stored in
                                // reverse order: "A;B" gives cmVersion "A" and ccaVersion "B". Any
                                // other number of parts leaves both empty.
                                var versionStrs = m.SoftwareVersion.Split(';');
                                if (versionStrs.Length == 2)
                                {
                                    ccaVersion = versionStrs[1];
                                    cmVersion = versionStrs[0];
                                }
                            }
                            list.Add(new TerminalDetail(m.Id, m.Name, m.Description, m.TerminalState,
                                m.OrganizationDescription, ccaVersion,m.Model, cmVersion,m.IsSonopost, remarkInfo,m.SerialNumber,m.SonopostVerson));
                        }
                    }

                    // Sorted by Status first, then by Description, so terminals with the same
                    // state are grouped together.
                    return list.OrderBy(x => x.Status).ThenBy(x => x.Description);
                }

                return new List<TerminalDetail>(0);
            }
        }

        /// <summary>
        /// Asks the server to open a connection to one terminal. Only TerminalBusy and OK are
        /// mapped; every other reply, including null, is UnknownError.
        /// </summary>
        public async Task<RmTerminalStatus> SendConnectRequestAsync(string terminalId)
        {
            using (var request = MessagePool.GetMessage<ConnectRequest>())
            {
                request.TerminalId = terminalId;
                var result = ResultMessage.Convert(await _leaf.SendAsync(request, 10000));
                if (result != null)
                {
                    // The converted result is compared to the CCR instances with ==, unlike the
                    // ResultCode comparisons used elsewhere in this class.
                    if (result == CCR.TerminalBusy)
                    {
                        return RmTerminalStatus.TerminalBusy;
                    }

                    if (result == CCR.OK)
                    {
                        return RmTerminalStatus.Success;
                    }
                }

                return RmTerminalStatus.UnknownError;
            }
        }

        /// <summary>
        /// Sends the disconnect and ignores the reply. Success is returned once SendAsync
        /// completes, and exceptions from the send propagate to the caller.
        /// </summary>
        public async Task<RmTerminalStatus> SendDisconnectRequestAsync(string terminalId)
        {
            using (var request = MessagePool.GetMessage<DisconnectRequest>())
            {
                request.TerminalId = terminalId;
                await _leaf.SendAsync(request, 10000);
                return RmTerminalStatus.Success;
            }
        }

        /// <summary>
        /// Asks the server to push an already stored patch, identified by token and name, to the
        /// given terminals.
        /// </summary>
        public async Task<RmTerminalStatus> SendPushPatchRequest(IEnumerable<string> terminalIds, string fileToken, string patchName)
        {
            using (var request = MessagePool.GetMessage<PushPatchByNameRequest>())
            {
                // A null terminal list is sent as a null TerminalIds list rather than an empty
                // one.
                request.TerminalIds = terminalIds?.ToList();
                request.FileToken = fileToken;
                request.PatchName = patchName;
                var result = ResultMessage.Convert(await _leaf.SendAsync(request, 10000));
                if (result == CCR.OK)
                {
                    return RmTerminalStatus.Success;
                }

                return RmTerminalStatus.UnknownError;
            }
        }

        /// <summary>
        /// Requests the terminal's logs for the time range. Only an OK reply is Success; the log
        /// content is not returned here.
        /// </summary>
        public async Task<RmTerminalStatus> SendGetLogRequest(string terminalId, DateTime startTime, DateTime endTime)
        {
            using (var request = MessagePool.GetMessage<GetLogRequest>())
            {
                request.StartTime = startTime;
                request.EndTime = endTime;
                request.TerminalId = terminalId;
                var result = ResultMessage.Convert(await _leaf.SendAsync(request, 10000));
                if (result == CCR.OK)
                {
                    return RmTerminalStatus.Success;
                }

                return RmTerminalStatus.UnknownError;
            }
        }

        /// <summary>
        /// Asks a terminal to run the API at path with arg, repeated loops times. Only an OK reply
        /// maps to Success.
        /// </summary>
        public async Task<RmTerminalStatus> SendExcuteApiRequest(string terminalId, string path, int arg, int loops)
        {
            using (var request = MessagePool.GetMessage<ExcuteApiRequest>())
            {
                request.TerminalId = terminalId;
                request.Path = path;
                request.Arg = arg;
                request.Loops = loops;
                var result = ResultMessage.Convert(await _leaf.SendAsync(request, 10000));
                if (result == CCR.OK)
                {
                    return RmTerminalStatus.Success;
                }

                return RmTerminalStatus.UnknownError;
            }
        }

        /// <summary>
        /// Sends a ProcessReslut message addressed to the terminal, reporting the given task type,
        /// status and detail as coming from the user. The reply is not read.
        /// </summary>
        public async Task SendCancelRequest(string terminalId, TaskType taskType, TaskStatus taskStatus,
            DetailType detailType)
        {
            using (var request = MessagePool.GetMessage<ProcessReslut>())
            {
                request.TargetId = terminalId;
                request.RunTaskType = taskType;
                request.RunTaskStatus = taskStatus;
                request.Detail = detailType;
                request.Percent = 0;
                // The source is set to User, with 0 percent and no file token, so the message
                // carries only the task identity and the requested status.
                request.Source = ProcessSource.User;
                request.FileToken = string.Empty;
                await _leaf.SendAsync(request, 10000);
            }
        }

        private void OnApiUpdatedEvent(ApiUpdateArgs e)
        {
            ApiUpdatedEvent?.Invoke(this, e);
        }
        private void OnProbeApplicationUpdatedEvent(ProbeApplicationContentUpdateArgs e)
        {
            ProbeApplicationUpdated?.Invoke(this, e);
        }
        private void OnProbeApplicationSettingUpdatedEvent(ProbeApplicationContentUpdateArgs e)
        {
            ProbeApplicationSettingUpdated?.Invoke(this, e);
        }
        private void OnProcessChangedEvent(ProcessChangedArgs e)
        {
            ProcessChangedEvent?.Invoke(this, e);
        }
        private void OnTerminalDisconnectEvent(DisconnectArgs args)
        {
            TerminalDisconnectEvent?.Invoke(this, args);
        }
        /// <summary>
        /// Compares two version strings as whole numbers built from their digits: 1 means the first
        /// is greater, 0 equal, -1 less.
        /// </summary>
        private int VersionCompare(string version1, string version2)
        {
            try
            {
                // Emptiness is checked for version1 first, so two empty versions compare as -1
                // rather than 0.
                if (string.IsNullOrEmpty(version1))
                {
                    return -1;
                }
                if (string.IsNullOrEmpty(version2))
                {
                    return 1;
                }

                // Every non-digit run is removed and the digits are joined. For example, "1.2.10"
                // becomes 1210 and "1.3" becomes 13, so "1.2.10" compares greater.
                var v1 = Regex.Replace(version1, "[^0-9]+", "");
                var v2 = Regex.Replace(version2, "[^0-9]+", "");
                long nv1 = 0, nv2 = 0;
                // TryParse fails on a string with no digits left, and on one too long for a long.
                // Such a version counts as smaller, checking version1 before version2.
                bool b1 = long.TryParse(v1, out nv1);
                bool b2 = long.TryParse(v2, out nv2);
                if (b1 == false)
                {
                    return -1;
                }
                if (b2 == false)
                {
                    return 1;
                }
                if (nv1 > nv2)
                {
                    return 1;
                }
                else if (nv1 == nv2)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            catch (Exception e)
            {

                // Any exception is logged at info level and reported as -1.
                Logger.WriteLineInfo($"Error happend while comparing to us version{e}");
                return -1;
            }
        }
        /// <summary>
        /// Asks a terminal to run a script of the given version with extra parameters, under a
        /// RemoteMaintenanceType. The script's outcome arrives later as a notification handled in
        /// OnMessageArrived.
        /// </summary>
        public async Task<RmTerminalStatus> RunScriptAsync(string terminalId, string version, IEnumerable<AdditionParameterMessage> parameterMessages, RemoteMaintenanceType remoteMaintenanceType)
        {
            using (var request = MessagePool.GetMessage<RunScriptRequest>())
            {
                request.TerminalId = terminalId;
                request.ScriptVersion = version;
                request.RemoteMaintenanceType = remoteMaintenanceType;
                request.Parameters = parameterMessages;
                var result = await _leaf.SendAsync(request, 10000);
                // A null reply is checked before conversion; both null and non-OK replies give
                // UnknownError.
                if (result != null && ResultMessage.Convert(result) == CCR.OK)
                {
                    return RmTerminalStatus.Success;
                }

                return RmTerminalStatus.UnknownError;
            }
        }

        /// <summary>
        /// Requests a terminal restart. The result reported here only says whether the server
        /// accepted the request.
        /// </summary>
        public async Task<RmTerminalStatus> RestartAsync(string terminalId)
        {
            using (var request = MessagePool.GetMessage<RestartTerminalRequest>())
            {
                request.TerminalId = terminalId;
                var result = await _leaf.SendAsync(request, 10000);
                if (result != null && ResultMessage.Convert(result) == CCR.OK)
                {
                    return RmTerminalStatus.Success;
                }

                return RmTerminalStatus.UnknownError;
            }
        }

        /// <summary>
        /// Asks the server to check the patch token for a terminal. It separates a missing stored
        /// file from other failures.
        /// </summary>
        public async Task<CheckPatchResult> CheckPatchAsync(string terminalId, string patchToken)
        {
            var sendObj = MessagePool.GetMessage<FindPathUrlRequest>();
            sendObj.TerminalId = terminalId;
            sendObj.FileToken = patchToken;
            var result = await _leaf.SendAsync(sendObj, 10000);
            if (result != null)
            {
                var cCR = ResultMessage.Convert(result);
                if (cCR == CCR.OK)
                {
                    return CheckPatchResult.OK;
                }

                // StorageFileNotExists gets its own result so callers can tell a missing file
                // apart from a general failure.
                if (cCR == CCR.StorageFileNotExists)
                {
                    return CheckPatchResult.FileNotExist;
                }
            }
            // Reached for a null reply or for any result code other than the two handled above.
            return CheckPatchResult.Fail;
        }

        /// <summary>
        /// Detaches the message and OnlineChanged handlers and drops the leaf. The leaf is not
        /// closed here.
        /// </summary>
        public void Dispose()
        {
            // The account id is cleared along with the leaf, so later requests would carry an
            // empty user id.
            _accountId = string.Empty;
            if (_leaf != null)
            {
                _leaf.MessageArrived -= OnMessageArrived;
                _leaf.OnlineChanged -= OnLineChanged;
            }

            _leaf = null;
        }

        /// <summary>
        /// Fetches one page of printer drivers matching the keyword. The page is derived from a
        /// start offset.
        /// </summary>
        public async Task<IEnumerable<PrinterDrive>> GetPrinterDrivesAsync(string keyword, int startIndex, int pageSize)
        {
            using (var request = MessagePool.GetMessage<FindPrinterDrivesRequest1>())
            {
                // The page index rounds startIndex / pageSize up. With pageSize 10, startIndex 20
                // gives 2 and startIndex 25 gives 3. A pageSize of 0 throws DivideByZeroException.
                var pageIndex = startIndex % pageSize == 0 ? startIndex / pageSize : startIndex / pageSize + 1;
                request.Keyword = keyword;
                request.PageIndex = pageIndex;
                request.PageSize = pageSize;
                var result = FindPrinterDrivesResult1.Convert(await _leaf.SendAsync(request, 10000));
                if (result != null)
                {
                    // Deferred projection, as in GetPatches; CreateTime becomes local time when
                    // the sequence is enumerated.
                    return result.PrinterDrives.Select(m => new PrinterDrive
                    {
                        Id = m.Id,
                        Name = m.Name,
                        CreateTime = m.CreateTime.ToLocalTime(),
                        Size = m.Size,
                        FileToken = m.FileToken,
                        Manufacturer = m.Manufacturer,
                        SupportedPrinterModels = m.SupportedPrinterModels,
                        Version = m.Version,
                        SupportedPlatform = m.SupportedPlatform,
                    });
                }

                // A reply that does not convert throws rather than returning an empty page.
                throw new InvalidOperationException("Get printer drives failed.");
            }
        }

        /// <summary>
        /// Uploads a printer driver in three server steps: check name and models, upload the file,
        /// then create the record. Cancellation is checked between the steps and turns into
        /// UploadCancelled. Success returns the same PrinterDrive object that was passed in.
        /// </summary>
        public UploadPrinterDriveResultInfo UploadPrinterDrive(PrinterDrive printerDrive, Action<double> progress = null, CancellationTokenSource cancelTokenSource = null)
        {
            using (var request = MessagePool.GetMessage<CheckPrinterDriveRequest>())
            {
                request.Name = printerDrive.Name;
                request.Manufacturer = printerDrive.Manufacturer;
                request.SupportedPrinterModels = printerDrive.SupportedPrinterModels;
                request.Version = printerDrive.Version;
                // The raw reply is kept so it can be tested against two different duplicate types
                // below.
                var result = _leaf.Send(request, 10000);

                // A cancellation seen after the check request but before any upload stops the
                // process with nothing stored.
                if (cancelTokenSource != null && cancelTokenSource.IsCancellationRequested)
                {
                    return new UploadPrinterDriveResultInfo(UploadPrinterDriveResult.UploadCancelled, null);
                }

                if (DuplicatedNameResult.Convert(result) != null)
                {
                    return new UploadPrinterDriveResultInfo(UploadPrinterDriveResult.DuplicatedName, null);
                }


                if (DuplicatedPrinterModelsResult.Convert(result) != null)
                {
                    return new UploadPrinterDriveResultInfo(UploadPrinterDriveResult.DuplicatedPrinterModels, null);
                }

                // The last chance to stop before the file transfer starts.
                if (cancelTokenSource != null && cancelTokenSource.IsCancellationRequested)
                {
                    return new UploadPrinterDriveResultInfo(UploadPrinterDriveResult.UploadCancelled, null);
                }

                // UploadFile also starts the background storage-server request; an empty token
                // stops the process before any record is created.
                string fileToken = UploadFile(printerDrive.FilePath, progress, cancelTokenSource);
                if (string.IsNullOrEmpty(fileToken))
                {
                    return new UploadPrinterDriveResultInfo(UploadPrinterDriveResult.UploadFileFailed, null);
                }

                // A second pooled request, for creation; it reuses the result variable from the
                // check step.
                using (var request1 = MessagePool.GetMessage<CreatePrinterDriveRequest1>())
                {
                    request1.Name = printerDrive.Name;
                    request1.FileToken = fileToken;
                    request1.Size = printerDrive.Size;
                    request1.Manufacturer = printerDrive.Manufacturer;
                    request1.SupportedPrinterModels = printerDrive.SupportedPrinterModels;
                    request1.Version = printerDrive.Version;
                    request1.SupportedPlatform = printerDrive.SupportedPlatform;
                    result = _leaf.Send(request1, 10000);
                    // The create request has already been sent here, so a cancellation seen now
                    // returns UploadCancelled whatever the server replied.
                    if (cancelTokenSource != null && cancelTokenSource.IsCancellationRequested)
                    {
                        return new UploadPrinterDriveResultInfo(UploadPrinterDriveResult.UploadCancelled, null);
                    }
                    var cCR = ResultMessage.Convert(result);
                    if (request != null && cCR == CCR.OK)
                    {
                        return new UploadPrinterDriveResultInfo(UploadPrinterDriveResult.Successful, printerDrive);
                    }
                }


                // Reached when the create reply is missing or not OK.
                return new UploadPrinterDriveResultInfo(UploadPrinterDriveResult.UploadFailed, null);
            }
        }

        /// <summary>
        /// Removes a printer driver by id. Exceptions are logged and reported as false rather than
        /// thrown.
        /// </summary>
        public async Task<bool> DeletePrinterDriveAsync(string printerDriveId)
        {
            try
            {
                using (var request = MessagePool.GetMessage<RemovePrinterDriveRequest>())
                {
                    request.PrinterDriveId = printerDriveId;
                    var result = ResultMessage.Convert(await _leaf.SendAsync(request, 10000));
                    return result != null && result.ResultCode == CCR.OK.ResultCode;
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"DeletePrinterDriveAsync error {e}");
            }
            return false;
        }

        /// <summary>
        /// Replaces a terminal's remark under the current account. Exceptions are logged and turned
        /// into false.
        /// </summary>
        public async Task<bool> UpdateTerminalRemarkAsync(string terminalId,TerminalRemark remarkInfo)
        {
            try
            {
                using (var request = MessagePool.GetMessage<UpdateTerminalRemarkRequest>())
                {
                    request.UserId = _accountId;
                    request.TerminalId = terminalId;
                    // The client TerminalRemark is copied field by field into the wire message,
                    // mirroring the reverse copy in GetTerminalsAsync.
                    request.RemarkInfo = new TerminalRemarkMessage()
                    {
                        Country = remarkInfo.Country,
                        Province = remarkInfo.Province,
                        AgentName = remarkInfo.AgentName,
                        HospitalName = remarkInfo.HospitalName,
                        OtherRemark = remarkInfo.OtherRemark
                    };
                    var result = ResultMessage.Convert(await _leaf.SendAsync(request, 10000));
                    return result != null && result.ResultCode == CCR.OK.ResultCode;
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"UpdateTerminalRemarkAsync error {e}");
            }
            return false;
        }


        /// <summary>
        /// Forwards the leaf's Online state. This reads _leaf, so Dispose detaches it before
        /// setting _leaf to null.
        /// </summary>
        private void OnLineChanged(object sender, EventArgs e)
        {
            OnLeafOnlineChanged?.Invoke(this, _leaf.Online);
        }
    }
}

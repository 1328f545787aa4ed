/*
 * Wraps the cloud client's after-sales service so the rest of the client can manage remote
 * terminals. The constructor subscribes to the service's events, and each handler raises this
 * manager's matching event with the manager as sender. The two probe-application events first turn
 * their XML content into typed objects. The terminal list methods fetch records from the server,
 * mark the terminals whose ids are tracked locally as connected, and cache the sorted result in
 * _terminals. MatchTerminalCount and GetMoreTerminalsByKeyword only read that cache, so a fetch
 * must run first. The handlers are removed again in OnDisposeManagedResource.
 */
using Alsaren.IUS.Common;
using Alsaren.IUS.Common.Client;
using Alsaren.IUS.Common.Log;
using Alsaren.miviVel.Common.Client.Common.Interfaces;
using Alsaren.miviVel.Common.Client.Lives;
using Alsaren.miviVel.Common.Client.Managers.AfterSales.RemoteControl;
using Alsaren.miviVel.Common.Client.Managers.AfterSales.SystemState;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.AfterSales;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.AfterSales.Enum;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.AfterSales.RemoteControl;
using Alsaren.miviVel.Protocol.Infrastructures;
using Alsaren.miviVel.Protocol.Messages.Client.AfterSales;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace Alsaren.miviVel.Common.Client.Managers.AfterSales
{
    internal class RemoteManagementManager : ClientManager, IRemoteManagementManager
    {
        /// <summary>
        /// Terminals currently being worked on, keyed by terminal Id; being concurrent, it can be
        /// updated from several threads without extra locking.
        /// </summary>
        public ConcurrentDictionary<string, TerminalDetail> WorkTerminals { get; }

        private readonly IvCloudClientManager _miviVelClientManager;
        /// <summary>
        /// Holds the full patch list from the last GetPatchesAsync call, not the filtered result
        /// that call returns.
        /// </summary>
        private List<PatchInfo> _patchs;
        /// <summary>
        /// Sorted cache from the last terminal fetch; it is replaced only when the server returns
        /// at least one record and is otherwise left as it was.
        /// </summary>
        private List<TerminalDetail> _terminals;
        public event EventHandler<ApiUpdateArgs> ApiUpdated;
        public event EventHandler<ProcessChangedArgs> ProcessChanged;
        public event EventHandler<DisconnectArgs> TerminalDisconnect;
        public event EventHandler<ProbeApplicationUpdateArgs> ProbeApplicationUpdated;
        public event EventHandler<UpdateTerminalScreenShotArgs> TerminalScreenShotUpdated;
        public event EventHandler<ProbeApplicationSettingUpdateArgs> ProbeApplicationSettingUpdated;
        public event EventHandler<ApiUpdateArgs> SystemSettingUpdated;
        public event EventHandler<CommandExectuedArgs> CommandExectued;
        public event EventHandler<RemoteMaintenanceResultUpdateArgs> RemoteMaintenanceResultUpdated;
        /// <summary>
        /// Ids recorded through UpdateConnectTerminal; the list keeps duplicates, so the same id
        /// added twice counts twice in the paging arithmetic.
        /// </summary>
        private readonly List<string> _connectTerminalIds;
        /// <summary>
        /// Keyword from the last GetTerminalsByKeyWordAsync call, reused by MatchTerminalCount; it
        /// starts empty, and Contains with an empty string is true, so at first every disconnected
        /// terminal matches.
        /// </summary>
        private string _keyword;
        private string _remoteControlTerminalId;
        public string RemoteControlTerminalId
        {
            get => _remoteControlTerminalId;
            // Only a real change acts: the previously controlled terminal, if any, is told to quit
            // its live session, and this happens even when the new value is null or empty;
            // assigning the same id again does nothing.
            set
            {
                if (_remoteControlTerminalId != value)
                {
                    if (!string.IsNullOrEmpty(_remoteControlTerminalId))
                    {
                        RomoteControlTerminalChanging(_remoteControlTerminalId);
                    }

                    _remoteControlTerminalId = value;
                }
            }
        }

        public RemoteManagementManager()
        {
            _miviVelClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();
            AppManager.Instance.GetManager<IPlatformManager>();
            _patchs = new List<PatchInfo>();
            // Every handler attached here is detached in OnDisposeManagedResource, so an event
            // added here must be added there too.
            _miviVelClientManager.AfterSales.ApiUpdatedEvent += OnApiUpdated;
            _miviVelClientManager.AfterSales.ProcessChangedEvent += OnProcessChanged;
            _miviVelClientManager.AfterSales.TerminalDisconnectEvent += OnTerminalDisconnect;
            _miviVelClientManager.AfterSales.ProbeApplicationUpdated += OnProbeApplicationUpdated;
            _miviVelClientManager.AfterSales.ProbeApplicationSettingUpdated += OnProbeApplicationSettingUpdated;
            _miviVelClientManager.AfterSales.TerminalScreenShotUpdated += OnTerminalScreenShotUpdated;
            _miviVelClientManager.AfterSales.SystemSettingUpdated += OnSystemSettingUpdated;
            _miviVelClientManager.AfterSales.RemoteMaintenanceResultUpdated += OnRemoteMaintenanceResultUpdated;
            WorkTerminals = new ConcurrentDictionary<string, TerminalDetail>();
            _terminals = new List<TerminalDetail>();
            _connectTerminalIds = new List<string>();
            _keyword = string.Empty;
        }

        private void OnRemoteMaintenanceResultUpdated(object sender, RemoteMaintenanceResultUpdateArgs e)
        {
            RemoteMaintenanceResultUpdated?.Invoke(this, e);
        }

        private void OnSystemSettingUpdated(object sender, ApiUpdateArgs e)
        {           
            SystemSettingUpdated?.Invoke(this, e);
        }

        private void OnProbeApplicationSettingUpdated(object sender, ProbeApplicationContentUpdateArgs e)
        {
            // Empty or null content yields a null setting, which is still passed on with the
            // terminal id and Failed flag; content that is not valid XML makes Deserialize throw,
            // and then no event is raised.
            ProbeApplicationSettingInfo probeApplicationSetting = null;
            if (!string.IsNullOrEmpty(e.Content))
            {
                using (var reader = new StringReader(e.Content))
                {
                    var serializer = new XmlSerializer(typeof(ProbeApplicationSettingInfo));
                    probeApplicationSetting = (ProbeApplicationSettingInfo)serializer.Deserialize(reader);
                }
            }

            ProbeApplicationSettingUpdateArgs probeApplicationArgs = new ProbeApplicationSettingUpdateArgs(e.TerminalId, probeApplicationSetting, e.Failed);
            ProbeApplicationSettingUpdated?.Invoke(this, probeApplicationArgs);
        }

        private void OnTerminalScreenShotUpdated(object sender, UpdateTerminalScreenShotArgs e)
        {
            TerminalScreenShotUpdated?.Invoke(this, e);
        }

        private void OnProbeApplicationUpdated(object sender, ProbeApplicationContentUpdateArgs e)
        {
            // Same flow as the setting handler: the typed object is null when there is no content,
            // and the Failed flag is passed through unchanged.
            ProbeApplicationInfo probeApplication = null;
            if (!string.IsNullOrEmpty(e.Content))
            {
                using (var reader = new StringReader(e.Content))
                {
                    var serializer = new XmlSerializer(typeof(ProbeApplicationInfo));
                    probeApplication = (ProbeApplicationInfo)serializer.Deserialize(reader);
                }
            }

            ProbeApplicationUpdateArgs probeApplicationArgs = new ProbeApplicationUpdateArgs(e.TerminalId, probeApplication, e.Failed);
            ProbeApplicationUpdated?.Invoke(this, probeApplicationArgs);
        }

        /// <summary>
        /// Being async void, it is not awaited by the property setter, which stores the new id at
        /// once while the quit runs on a thread pool thread.
        /// </summary>
        private async void RomoteControlTerminalChanging(string terminalId)
        {
            await Task.Run(() =>
            {
                // 退出可控端Live
                var liveUSManager = AppManager.Instance.GetManager<ILiveUSManager>();
                liveUSManager.UltrasonicMachineLive.QuitLive(terminalId, FeatureSource.RemoteControl);
            });
        }

        /// <summary>
        /// Counts every connected terminal plus the disconnected ones matching the stored keyword,
        /// with no count limit; for example 3 connected and 10 disconnected, of which 4 match,
        /// gives 7.
        /// </summary>
        public int MatchTerminalCount()
        {
            List<TerminalDetail> matchTerminals = new List<TerminalDetail>();
            List<TerminalDetail> connectTerminals = _terminals.Where(x => x.IsConnected).ToList();
            matchTerminals.AddRange(connectTerminals);
            List<TerminalDetail> disConnectTerminals = _terminals.Where(x => !x.IsConnected && ContainKeyWord(x, _keyword)).ToList();
            matchTerminals.AddRange(disConnectTerminals);
            return matchTerminals.Count;
        }

        private void OnTerminalDisconnect(object sender, DisconnectArgs arg)
        {
            TerminalDisconnect?.Invoke(this, arg);
        }

        private void OnProcessChanged(object sender, ProcessChangedArgs e)
        {
            ProcessChanged?.Invoke(this, e);
        }

        private void OnApiUpdated(object sender, ApiUpdateArgs e)
        {
            ApiUpdated?.Invoke(this, e);
        }

        /// <summary>
        /// Copies the current account's name and id onto RmControlMessage as sender defaults; any
        /// exception, such as one from a null CurrentAccountDetail, is logged and not rethrown.
        /// </summary>
        public void SetDefaultRmMessage()
        {
            try
            {
                var accountManager = AppManager.Instance.GetManager<IAccountManager>();
                RmControlMessage.SetDefaultSenderAccount(accountManager.CurrentAccountDetail.Name);
                RmControlMessage.SetDefaultSenderMessageId(accountManager.CurrentAccountDetail.Id);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"{nameof(RemoteManagementManager)} SetDefaultRmMessage error:{ex}");
            }
        }

        public async Task<IEnumerable<PatchInfo>> GetPatchesAsync(IEnumerable<TerminalDetail> terminals)
        {
            // The service is called with an empty string, and only patches newer than at least one
            // given terminal are returned. For example, terminals at 1.0 and 2.0 with patches 1.5
            // and 2.5 return both, since 1.5 is above 1.0; an empty terminal list returns nothing.
            _patchs = (await _miviVelClientManager.AfterSales.GetPatches(string.Empty)).ToList();
            return _patchs.Where(patch => terminals.Any(terminal => terminal.Version < patch.Version)).ToList();
        }

        public async Task GetFileAsync(string fileToken, string filePath, Action<double> progress = null, CancellationTokenSource cancelTokenSource = null)
        {
            // Path.GetDirectoryName returns null for a root path, in which case the method logs
            // and returns without downloading; otherwise the target folder is created if missing
            // before progress and cancellation are passed to the download.
            var directoryName = Path.GetDirectoryName(filePath);
            Logger.WriteLineInfo("Create file: " + filePath);
            if (directoryName == null)
            {
                Logger.WriteLineError("directoryName is null: filePath=" + filePath);
                return;
            }

            if (!Directory.Exists(directoryName))
            {
                Directory.CreateDirectory(directoryName);
            }
            await _miviVelClientManager.AfterSales.GetFileAsync(fileToken, filePath, progress, cancelTokenSource);

        }

        /// <summary>
        /// When more ids are tracked as connected than count, only connected terminals are
        /// returned, even beyond count. Otherwise the disconnected terminals fill the remainder
        /// computed from the tracked id count. For example, count 20 with 3 tracked ids gives the
        /// connected terminals plus up to 17 disconnected ones. An empty server result returns an
        /// empty list.
        /// </summary>
        public async Task<IEnumerable<TerminalDetail>> GetTerminalsAsync(int count)
        {
            var terminalConnectionRecords = await _miviVelClientManager.AfterSales.GetTerminalsAsync();
            if (terminalConnectionRecords.Any())
            {
                var terminals = ChangeTermianlConnectStatus(terminalConnectionRecords);
                // LINQ's OrderBy is stable, so the IsConnected order from
                // ChangeTermianlConnectStatus survives only as a tie-break after Status and
                // Description.
                _terminals = terminals.OrderBy(x => x.Status).ThenBy(x => x.Description).ToList();
                if (_connectTerminalIds.Count > count)
                {
                    return _terminals.Where(x => x.IsConnected).ToList();
                }
                else
                {
                    List<TerminalDetail> matchTerminals = new List<TerminalDetail>();
                    List<TerminalDetail> connectTerminals = _terminals.Where(x => x.IsConnected).ToList();
                    matchTerminals.AddRange(connectTerminals);
                    IEnumerable<TerminalDetail> disConnectTerminals = _terminals.Where(x => !x.IsConnected).Take(count - _connectTerminalIds.Count);
                    matchTerminals.AddRange(disConnectTerminals);
                    return matchTerminals;
                }
            }
            return new List<TerminalDetail>();
        }

        /// <summary>
        /// This and the following Send, Run and Restart methods forward to the after-sales service
        /// unchanged; none of them touches _connectTerminalIds, which changes only through
        /// UpdateConnectTerminal.
        /// </summary>
        public async Task<RmTerminalStatus> SendConnectRequestAsync(string terminalId)
        {
            return await _miviVelClientManager.AfterSales.SendConnectRequestAsync(terminalId);
        }

        public async Task<RmTerminalStatus> SendDisconnectRequestAsync(string terminalId)
        {
            return await _miviVelClientManager.AfterSales.SendDisconnectRequestAsync(terminalId);
        }

        public async Task<RmTerminalStatus> SendPushPatchRequest(IEnumerable<string> terminalIds, string fileToken, string patchName)
        {
            return await _miviVelClientManager.AfterSales.SendPushPatchRequest(terminalIds, fileToken, patchName);
        }

        public async Task<RmTerminalStatus> SendGetLogRequest(string terminalId, DateTime startTime, DateTime endTime)
        {
            return await _miviVelClientManager.AfterSales.SendGetLogRequest(terminalId, startTime, endTime);
        }

        public async Task<RmTerminalStatus> SendExcuteApiRequest(string terminalId, string path, int arg, int loops)
        {
            return await _miviVelClientManager.AfterSales.SendExcuteApiRequest(terminalId, path, arg, loops);
        }

        public async Task SendCancelRequest(string terminalId, TaskType taskType, TaskStatus taskStatus, DetailType detailType)
        {
            await _miviVelClientManager.AfterSales.SendCancelRequest(terminalId, taskType, taskStatus, detailType);
        }

        public void AddOrUpdateWorkTerminal(TerminalDetail terminal)
        {
            // Both the add and the update delegate store the given object, so a later call with
            // the same Id replaces the earlier terminal.
            WorkTerminals.AddOrUpdate(terminal.Id, k => terminal, (k, existTerminal) => terminal);
        }

        public void DeleteWorkTerminal(TerminalDetail terminal)
        {
            // Removing an Id that is not present is silently ignored.
            WorkTerminals.TryRemove(terminal.Id, out var _);
        }

        public async Task<IEnumerable<TerminalDetail>> GetTerminalsByKeyWordAsync(int count, string keyword)
        {
            // The keyword is stored before the fetch, so MatchTerminalCount uses it even when the
            // server returns no records.
            _keyword = keyword;
            var terminalConnectionRecords = await _miviVelClientManager.AfterSales.GetTerminalsAsync();
            if (terminalConnectionRecords.Any())
            {
                var terminals = ChangeTermianlConnectStatus(terminalConnectionRecords);
                _terminals = terminals.OrderBy(x => x.Status).ThenBy(x => x.Description).ToList();
                if (_connectTerminalIds.Count > count)
                {
                    return _terminals.Where(x => x.IsConnected).ToList();
                }
                else
                {
                    List<TerminalDetail> matchTerminals = new List<TerminalDetail>();
                    List<TerminalDetail> connectTerminals = _terminals.Where(x => x.IsConnected).ToList();
                    matchTerminals.AddRange(connectTerminals);
                    // Connected terminals are always included whatever the keyword. The keyword is
                    // compared as given against lowercased fields, so "ABC" never matches a
                    // Description of "abc", while RemarkInfo is compared without lowercasing.
                    IEnumerable<TerminalDetail> disConnectTerminals = _terminals.Where(x => !x.IsConnected && ContainKeyWord(x, keyword)).Take(count - _connectTerminalIds.Count);
                    matchTerminals.AddRange(disConnectTerminals);
                    return matchTerminals;
                }
            }
            return new List<TerminalDetail>();
        }

        public Task<CheckPatchResult> CheckPatchAsync(string terminalId, string patchToken)
        {
            return _miviVelClientManager.AfterSales.CheckPatchAsync(terminalId, patchToken);
        }

        /// <summary>
        /// Pages through the cached disconnected terminals that match, skipping index entries; it
        /// does not refetch, so connection flags are those of the last fetch.
        /// </summary>
        public IEnumerable<TerminalDetail> GetMoreTerminalsByKeyword(int index, int count, string keyword)
        {
            if (_terminals.Any())
            {
                return _terminals.Where(x => !x.IsConnected && ContainKeyWord(x, keyword)).Skip(index).Take(count).ToList();
            }
            return new List<TerminalDetail>();
        }

        private bool ContainKeyWord(TerminalDetail terminal, string keyword)
        {
            // The serial number is preferred and the name is used only when the serial number is
            // null or empty.
            var terminalName = string.IsNullOrEmpty(terminal.SerialNumber) ? terminal.Name : terminal.SerialNumber;
            return terminal.Description.ToLower().Contains(keyword)
                || terminal.Model.ToLower().Contains(keyword)
                || terminal.AppVersion.ToLower().Contains(keyword)
                || terminal.OsVersion.ToLower().Contains(keyword)
                || terminalName.ToLower().Contains(keyword)
                || terminal.RemarkInfo.Contains(keyword);
        }

        /// <summary>
        /// Adding appends even when the id is already listed, and removing drops only the first
        /// occurrence; the change shows in the terminal flags only at the next fetch.
        /// </summary>
        public void UpdateConnectTerminal(string terminalId, bool connect)
        {
            if (connect)
            {
                _connectTerminalIds.Add(terminalId);
            }
            else
            {
                _connectTerminalIds.Remove(terminalId);
            }
        }

        public async Task<RmTerminalStatus> RunScriptAsync(string terminalId, string version, IEnumerable<AdditionParameterMessage> parameterMessages, RemoteMaintenanceType remoteMaintenanceType)
        {
            return await _miviVelClientManager.AfterSales.RunScriptAsync(terminalId, version, parameterMessages, remoteMaintenanceType);
        }

        public async Task<RmTerminalStatus> RestartAsync(string terminalId)
        {
            return await _miviVelClientManager.AfterSales.RestartAsync(terminalId);
        }

        /// <summary>
        /// Goes through the same handler as server-originated disconnects, so subscribers cannot
        /// tell the two apart except by the DisconnectType passed in.
        /// </summary>
        public void RaiseTerminalDisconnect(string terminalId, DisconnectType type)
        {
            OnTerminalDisconnect(this, new DisconnectArgs(terminalId, type));
        }

        public void RaiseCommandExecute(CommandExectuedArgs commandExectuedArgs)
        {
            CommandExectued?.Invoke(this, commandExectuedArgs);
        }

        private IEnumerable<TerminalDetail> ChangeTermianlConnectStatus(IEnumerable<TerminalDetail> terminalDetails)
        {
            // Flags are only ever set to true here; tracked ids with no matching record are
            // skipped, and the list comes back with disconnected terminals first.
            foreach (var terminalId in _connectTerminalIds)
            {
                TerminalDetail terminal = terminalDetails.FirstOrDefault(x => x.Id == terminalId);
                if (terminal != null)
                {
                    terminal.IsConnected = true;
                }
            }
            return terminalDetails.OrderBy(x => x.IsConnected).ToList();
        }

        /// <summary>
        /// Mirrors the constructor's subscriptions so the long-lived after-sales client no longer
        /// holds references to this manager after disposal.
        /// </summary>
        protected override void OnDisposeManagedResource()
        {
            _miviVelClientManager.AfterSales.ApiUpdatedEvent -= OnApiUpdated;
            _miviVelClientManager.AfterSales.ProcessChangedEvent -= OnProcessChanged;
            _miviVelClientManager.AfterSales.ProbeApplicationUpdated -= OnProbeApplicationUpdated;
            _miviVelClientManager.AfterSales.TerminalDisconnectEvent -= OnTerminalDisconnect;
            _miviVelClientManager.AfterSales.TerminalScreenShotUpdated -= OnTerminalScreenShotUpdated;
            _miviVelClientManager.AfterSales.ProbeApplicationSettingUpdated -= OnProbeApplicationSettingUpdated;
            _miviVelClientManager.AfterSales.SystemSettingUpdated -= OnSystemSettingUpdated;
            _miviVelClientManager.AfterSales.RemoteMaintenanceResultUpdated -= OnRemoteMaintenanceResultUpdated;
        }

        /// <summary>
        /// Returns the service's success flag as is; the cached terminal's RemarkInfo is not
        /// updated here, so keyword searches see the new remark only after a refetch.
        /// </summary>
        public async Task<bool> UpdateTerminalRemarkAsync(string terminalId, TerminalRemark remarkInfo)
        {
            return await _miviVelClientManager.AfterSales.UpdateTerminalRemarkAsync(terminalId, remarkInfo);
        }
    }
}

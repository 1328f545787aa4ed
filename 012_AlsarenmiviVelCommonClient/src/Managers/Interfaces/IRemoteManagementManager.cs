using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.miviVel.Protocol.Messages.Client.AfterSales;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.AfterSales;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.AfterSales.Enum;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.AfterSales.RemoteControl;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces
{
    /// <summary>
    /// The after-sales user's remote management: terminals, connections, patches and maintenance.
    /// </summary>
    public interface IRemoteManagementManager
    {
        /// <summary>Raised when a terminal's API call finished.</summary>
        event EventHandler<ApiUpdateArgs> ApiUpdated;

        /// <summary>Raised when a terminal's task progressed.</summary>
        event EventHandler<ProcessChangedArgs> ProcessChanged;

        /// <summary>Raised when a terminal dropped the connection.</summary>
        event EventHandler<DisconnectArgs> TerminalDisconnect;

        /// <summary>Raised when a terminal's probe applications arrived.</summary>
        event EventHandler<ProbeApplicationUpdateArgs> ProbeApplicationUpdated;

        /// <summary>Raised when a terminal's screenshot arrived.</summary>
        event EventHandler<UpdateTerminalScreenShotArgs> TerminalScreenShotUpdated;

        /// <summary>Raised when a terminal's probe application settings arrived.</summary>
        event EventHandler<ProbeApplicationSettingUpdateArgs> ProbeApplicationSettingUpdated;

        /// <summary>Raised when a terminal's system settings arrived.</summary>
        event EventHandler<ApiUpdateArgs> SystemSettingUpdated;

        /// <summary>Raised when a remote control command ran.</summary>
        event EventHandler<CommandExectuedArgs> CommandExectued;

        /// <summary>Raised when a maintenance query's result arrived.</summary>
        event EventHandler<RemoteMaintenanceResultUpdateArgs> RemoteMaintenanceResultUpdated;

        /// <summary>The terminals being worked on, by id.</summary>
        System.Collections.Concurrent.ConcurrentDictionary<string, TerminalDetail> WorkTerminals { get; }

        /// <summary>The terminal under remote control.</summary>
        string RemoteControlTerminalId { get; set; }

        /// <summary>How many terminals the last search matched.</summary>
        int MatchTerminalCount();

        /// <summary>Stamps the signed-in account on remote control messages.</summary>
        void SetDefaultRmMessage();

        /// <summary>The patches newer than one of the terminals.</summary>
        Task<IEnumerable<PatchInfo>> GetPatchesAsync(IEnumerable<TerminalDetail> terminals);

        /// <summary>Downloads a stored file.</summary>
        Task GetFileAsync(string fileToken, string filePath, Action<double> progress = null, CancellationTokenSource cancelTokenSource = null);

        /// <summary>The connected terminals and then up to count in all.</summary>
        Task<IEnumerable<TerminalDetail>> GetTerminalsAsync(int count);

        /// <summary>Connects to a terminal.</summary>
        Task<RmTerminalStatus> SendConnectRequestAsync(string terminalId);

        /// <summary>Disconnects from a terminal.</summary>
        Task<RmTerminalStatus> SendDisconnectRequestAsync(string terminalId);

        /// <summary>Pushes a patch to terminals.</summary>
        Task<RmTerminalStatus> SendPushPatchRequest(IEnumerable<string> terminalIds, string fileToken, string patchName);

        /// <summary>Asks a terminal for its logs.</summary>
        Task<RmTerminalStatus> SendGetLogRequest(string terminalId, DateTime startTime, DateTime endTime);

        /// <summary>Runs an API call on a terminal.</summary>
        Task<RmTerminalStatus> SendExcuteApiRequest(string terminalId, string path, int arg, int loops);

        /// <summary>Cancels a terminal's task.</summary>
        Task SendCancelRequest(string terminalId, TaskType taskType, TaskStatus taskStatus, DetailType detailType);

        /// <summary>Adds a terminal being worked on.</summary>
        void AddOrUpdateWorkTerminal(TerminalDetail terminal);

        /// <summary>Removes a terminal being worked on.</summary>
        void DeleteWorkTerminal(TerminalDetail terminal);

        /// <summary>The connected terminals and then up to count matching the keyword.</summary>
        Task<IEnumerable<TerminalDetail>> GetTerminalsByKeyWordAsync(int count, string keyword);

        /// <summary>Checks a patch can be fetched for a terminal.</summary>
        Task<CheckPatchResult> CheckPatchAsync(string terminalId, string patchToken);

        /// <summary>More unconnected terminals matching the keyword.</summary>
        IEnumerable<TerminalDetail> GetMoreTerminalsByKeyword(int index, int count, string keyword);

        /// <summary>Records that a terminal was connected or disconnected.</summary>
        void UpdateConnectTerminal(string terminalId, bool connect);

        /// <summary>Runs a maintenance script on a terminal.</summary>
        Task<RmTerminalStatus> RunScriptAsync(string terminalId, string version, IEnumerable<AdditionParameterMessage> parameterMessages, RemoteMaintenanceType remoteMaintenanceType);

        /// <summary>Restarts a terminal.</summary>
        Task<RmTerminalStatus> RestartAsync(string terminalId);

        /// <summary>Raises TerminalDisconnect.</summary>
        void RaiseTerminalDisconnect(string terminalId, DisconnectType type);

        /// <summary>Raises CommandExectued.</summary>
        void RaiseCommandExecute(CommandExectuedArgs commandExectuedArgs);

        /// <summary>Changes a terminal's remark.</summary>
        Task<bool> UpdateTerminalRemarkAsync(string terminalId, TerminalRemark remarkInfo);
    }
}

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
    /// The after-sales service over the server connection: patches, printer drivers, terminals and their maintenance, and the terminals' notifications.
    /// </summary>
    public interface IAfterSales : IDisposable
    {
        /// <summary>Raised when a terminal's API call finished.</summary>
        event EventHandler<ApiUpdateArgs> ApiUpdatedEvent;

        /// <summary>Raised when a terminal's task progressed.</summary>
        event EventHandler<ProcessChangedArgs> ProcessChangedEvent;

        /// <summary>Raised when a terminal dropped the connection.</summary>
        event EventHandler<DisconnectArgs> TerminalDisconnectEvent;

        /// <summary>Raised when a terminal's probe applications arrived.</summary>
        event EventHandler<ProbeApplicationContentUpdateArgs> ProbeApplicationUpdated;

        /// <summary>Raised when a terminal's screenshot arrived.</summary>
        event EventHandler<UpdateTerminalScreenShotArgs> TerminalScreenShotUpdated;

        /// <summary>Raised when a terminal's probe application settings arrived.</summary>
        event EventHandler<ProbeApplicationContentUpdateArgs> ProbeApplicationSettingUpdated;

        /// <summary>Raised when a terminal's system settings arrived.</summary>
        event EventHandler<ApiUpdateArgs> SystemSettingUpdated;

        /// <summary>Raised when a maintenance query's result arrived.</summary>
        event EventHandler<RemoteMaintenanceResultUpdateArgs> RemoteMaintenanceResultUpdated;

        /// <summary>Raised when the connection goes up (true) or down.</summary>
        event EventHandler<bool> OnLeafOnlineChanged;

        /// <summary>Binds the service to the signed-in account and its connection.</summary>
        void Initialize(string accountId, ClientLeaf clientLeaf);

        /// <summary>Uploads and registers a patch.</summary>
        UploadPatchResult UploadPatch(PatchInfo patch, Action<double> progress = null, CancellationTokenSource cancelTokenSource = null, bool isNeedCut = false);

        /// <summary>Lists the patches matching the keyword.</summary>
        Task<IEnumerable<PatchInfo>> GetPatches(string keyword);

        /// <summary>Removes a patch.</summary>
        Task<bool> RemovePatches(string patchId);

        /// <summary>Changes a patch's details.</summary>
        Task<bool> UodatePatchInfoAsync(string id, string patchName, string minVersion, string maxVersion, string description, bool isSonopost);

        /// <summary>Downloads a stored file.</summary>
        Task GetFileAsync(string fileToken, string filePath, Action<double> progress = null, CancellationTokenSource cancelTokenSource = null);

        /// <summary>Sends a remote control command.</summary>
        Task<RmTerminalStatus> SendRequestAsync(IEnumerable<string> terminalIds, byte[] parameters);

        /// <summary>Ends remote control of a terminal.</summary>
        Task RemoteControlCompleteAsync(string terminalId);

        /// <summary>Lists the terminals the user serves.</summary>
        Task<IEnumerable<TerminalDetail>> GetTerminalsAsync();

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

        /// <summary>Runs a maintenance script on a terminal.</summary>
        Task<RmTerminalStatus> RunScriptAsync(string terminalId, string version, IEnumerable<AdditionParameterMessage> parameterMessages, RemoteMaintenanceType remoteMaintenanceType);

        /// <summary>Restarts a terminal.</summary>
        Task<RmTerminalStatus> RestartAsync(string terminalId);

        /// <summary>Checks a patch can be fetched for a terminal.</summary>
        Task<CheckPatchResult> CheckPatchAsync(string terminalId, string patchToken);

        /// <summary>Lists printer drivers a page at a time.</summary>
        Task<IEnumerable<PrinterDrive>> GetPrinterDrivesAsync(string keyword, int startIndex, int pageSize);

        /// <summary>Uploads and registers a printer driver.</summary>
        UploadPrinterDriveResultInfo UploadPrinterDrive(PrinterDrive printerDrive, Action<double> progress = null, CancellationTokenSource cancelTokenSource = null);

        /// <summary>Removes a printer driver.</summary>
        Task<bool> DeletePrinterDriveAsync(string printerDriveId);

        /// <summary>Changes a terminal's remark.</summary>
        Task<bool> UpdateTerminalRemarkAsync(string terminalId, TerminalRemark remarkInfo);
    }
}

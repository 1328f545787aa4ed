using System;
using System.Collections.Generic;
using Alsaren.miviVel.Common.Client.Managers.AfterSales.SystemState;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.AfterSales.RemoteControl
{
    /// <summary>
    /// A terminal's probe application settings arrived.
    /// </summary>
    public class ProbeApplicationSettingUpdateArgs : EventArgs
    {
        /// <summary>Creates the arguments.</summary>
        public ProbeApplicationSettingUpdateArgs(string terminalId, ProbeApplicationSettingInfo probeApplicationSetting, bool failed)
        {
            TerminalId = terminalId;
            ProbeApplicationSetting = probeApplicationSetting;
            Failed = failed;
        }

        /// <summary>Terminal id.</summary>
        public string TerminalId { get; }

        /// <summary>The settings; null when the terminal sent none.</summary>
        public ProbeApplicationSettingInfo ProbeApplicationSetting { get; }

        /// <summary>Failed.</summary>
        public bool Failed { get; }
    }
}

using System;
using System.Collections.Generic;
using Alsaren.miviVel.Common.Client.Managers.AfterSales.SystemState;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.AfterSales.RemoteControl
{
    /// <summary>
    /// A terminal's probe applications arrived.
    /// </summary>
    public class ProbeApplicationUpdateArgs : EventArgs
    {
        /// <summary>Creates the arguments.</summary>
        public ProbeApplicationUpdateArgs(string terminalId, ProbeApplicationInfo probeApplication, bool failed)
        {
            TerminalId = terminalId;
            ProbeApplication = probeApplication;
            Failed = failed;
        }

        /// <summary>Terminal id.</summary>
        public string TerminalId { get; }

        /// <summary>The applications; null when the terminal sent none.</summary>
        public ProbeApplicationInfo ProbeApplication { get; }

        /// <summary>Failed.</summary>
        public bool Failed { get; }
    }
}

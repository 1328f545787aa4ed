using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using System.Threading.Tasks;

namespace Alsaren.miviVel.Protocol.Messages.Client.AfterSales
{
    /// <summary>
    /// Kinds of remote maintenance a terminal runs.
    /// </summary>
    public enum RemoteMaintenanceType
    {
        /// <summary>Probe application update.</summary>
        ProbeApplicationUpdate,

        /// <summary>Probe application setting.</summary>
        ProbeApplicationSetting,

        /// <summary>Probe application screen shot.</summary>
        ProbeApplicationScreenShot,

        /// <summary>System setting.</summary>
        SystemSetting,

        /// <summary>Remote maintenance query.</summary>
        RemoteMaintenanceQuery,

        /// <summary>Restart.</summary>
        Restart,
    }
}

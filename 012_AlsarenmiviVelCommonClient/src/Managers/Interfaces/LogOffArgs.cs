using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.miviVel.Protocol.Infrastructures;
using Alsaren.miviVel.Protocol.Messages.RegisterAccount;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.IUS.Common.Network.Leaf;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces
{
    /// <summary>
    /// Outcome of a sign-off.
    /// </summary>
    public class LogOffArgs : EventArgs
    {
        /// <summary>Creates the outcome.</summary>
        public LogOffArgs(LogoffStatus status, bool needChangeServer)
        {
            Status = status;
            NeedChangeServer = needChangeServer;
        }

        /// <summary>The sign-off's status.</summary>
        public LogoffStatus Status { get; }

        /// <summary>Whether the client goes on to change server.</summary>
        public bool NeedChangeServer { get; }
    }
}

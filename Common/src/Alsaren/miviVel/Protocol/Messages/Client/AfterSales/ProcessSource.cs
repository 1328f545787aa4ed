using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using System.Threading.Tasks;

namespace Alsaren.miviVel.Protocol.Messages.Client.AfterSales
{
    /// <summary>
    /// Who reports a task's progress.
    /// </summary>
    public enum ProcessSource
    {
        /// <summary>Terminal.</summary>
        Terminal,

        /// <summary>User.</summary>
        User,

        /// <summary>Server.</summary>
        Server,
    }
}

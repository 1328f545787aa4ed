using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using System.Threading.Tasks;

namespace Alsaren.miviVel.Protocol.Messages.Client.AfterSales
{
    /// <summary>
    /// A terminal's state as the server sees it.
    /// </summary>
    public enum TerminalState
    {
        /// <summary>Online.</summary>
        Online,

        /// <summary>Busy.</summary>
        Busy,

        /// <summary>Offline.</summary>
        Offline,
    }
}

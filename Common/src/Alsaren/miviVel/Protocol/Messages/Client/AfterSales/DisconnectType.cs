using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using System.Threading.Tasks;

namespace Alsaren.miviVel.Protocol.Messages.Client.AfterSales
{
    /// <summary>
    /// Why a maintenance connection to a terminal ended.
    /// </summary>
    public enum DisconnectType
    {
        /// <summary>Normal.</summary>
        Normal,

        /// <summary>Terminal closed.</summary>
        TerminalClosed,

        /// <summary>Timeout.</summary>
        Timeout,

        /// <summary>Replaced.</summary>
        Replaced,
    }
}

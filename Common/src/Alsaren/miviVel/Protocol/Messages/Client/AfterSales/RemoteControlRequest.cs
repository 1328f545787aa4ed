using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using System.Threading.Tasks;

namespace Alsaren.miviVel.Protocol.Messages.Client.AfterSales
{
    /// <summary>
    /// Sends a remote control command to terminals.
    /// </summary>
    public class RemoteControlRequest : Message
    {
        /// <summary>Terminal ids.</summary>
        public string[] TerminalIds { get; set; }

        /// <summary>Parameters.</summary>
        public byte[] Parameters { get; set; }
    }
}

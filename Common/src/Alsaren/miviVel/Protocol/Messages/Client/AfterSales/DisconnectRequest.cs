using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using System.Threading.Tasks;

namespace Alsaren.miviVel.Protocol.Messages.Client.AfterSales
{
    /// <summary>
    /// Disconnects from a terminal.
    /// </summary>
    public class DisconnectRequest : Message
    {
        /// <summary>Terminal id.</summary>
        public string TerminalId { get; set; }
    }
}

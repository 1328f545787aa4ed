using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using System.Threading.Tasks;

namespace Alsaren.miviVel.Protocol.Messages.Client.AfterSales
{
    /// <summary>
    /// Restarts a terminal.
    /// </summary>
    public class RestartTerminalRequest : Message
    {
        /// <summary>Terminal id.</summary>
        public string TerminalId { get; set; }
    }
}

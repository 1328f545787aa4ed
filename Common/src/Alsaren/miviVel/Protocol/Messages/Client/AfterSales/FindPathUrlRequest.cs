using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using System.Threading.Tasks;

namespace Alsaren.miviVel.Protocol.Messages.Client.AfterSales
{
    /// <summary>
    /// Checks that a patch file can be fetched for a terminal.
    /// </summary>
    public class FindPathUrlRequest : Message
    {
        /// <summary>Terminal id.</summary>
        public string TerminalId { get; set; }

        /// <summary>File token.</summary>
        public string FileToken { get; set; }
    }
}

using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using System.Threading.Tasks;

namespace Alsaren.miviVel.Protocol.Messages.Client.AfterSales
{
    /// <summary>
    /// Asks a terminal for its logs of a period.
    /// </summary>
    public class GetLogRequest : Message
    {
        /// <summary>Terminal id.</summary>
        public string TerminalId { get; set; }

        /// <summary>Start time.</summary>
        public DateTime StartTime { get; set; }

        /// <summary>End time.</summary>
        public DateTime EndTime { get; set; }
    }
}

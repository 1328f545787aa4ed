using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using System.Threading.Tasks;

namespace Alsaren.miviVel.Protocol.Messages.Client.AfterSales
{
    /// <summary>
    /// A terminal's remark as sent on the wire.
    /// </summary>
    public class TerminalRemarkMessage
    {
        /// <summary>Country.</summary>
        public string Country { get; set; }

        /// <summary>Province.</summary>
        public string Province { get; set; }

        /// <summary>Agent name.</summary>
        public string AgentName { get; set; }

        /// <summary>Hospital name.</summary>
        public string HospitalName { get; set; }

        /// <summary>Other remark.</summary>
        public string OtherRemark { get; set; }
    }
}

using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using System.Threading.Tasks;

namespace Alsaren.miviVel.Protocol.Messages.Client.AfterSales
{
    /// <summary>
    /// Changes a terminal's remark.
    /// </summary>
    public class UpdateTerminalRemarkRequest : Message
    {
        /// <summary>User id.</summary>
        public string UserId { get; set; }

        /// <summary>Terminal id.</summary>
        public string TerminalId { get; set; }

        /// <summary>Remark info.</summary>
        public TerminalRemarkMessage RemarkInfo { get; set; }
    }
}

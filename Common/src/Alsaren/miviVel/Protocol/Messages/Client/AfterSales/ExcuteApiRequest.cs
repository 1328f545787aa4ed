using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using System.Threading.Tasks;

namespace Alsaren.miviVel.Protocol.Messages.Client.AfterSales
{
    /// <summary>
    /// Runs an API call on a terminal.
    /// </summary>
    public class ExcuteApiRequest : Message
    {
        /// <summary>Terminal id.</summary>
        public string TerminalId { get; set; }

        /// <summary>Path.</summary>
        public string Path { get; set; }

        /// <summary>Arg.</summary>
        public int Arg { get; set; }

        /// <summary>Loops.</summary>
        public int Loops { get; set; }
    }
}

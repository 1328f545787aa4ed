using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using System.Threading.Tasks;

namespace Alsaren.miviVel.Protocol.Messages.Client.AfterSales
{
    /// <summary>
    /// The terminals found.
    /// </summary>
    public class FindTerminalsBySalesUserResult4 : Message
    {
        /// <summary>The terminals.</summary>
        public List<TerminalMessage> EntityMessages { get; set; } = new List<TerminalMessage>();

        /// <summary>The message as this kind, or null.</summary>
        public static FindTerminalsBySalesUserResult4 Convert(Message message) => message as FindTerminalsBySalesUserResult4;
    }
}

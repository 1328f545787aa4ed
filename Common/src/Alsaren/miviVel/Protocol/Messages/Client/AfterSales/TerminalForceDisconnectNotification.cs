using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using System.Threading.Tasks;

namespace Alsaren.miviVel.Protocol.Messages.Client.AfterSales
{
    /// <summary>
    /// A terminal dropped the maintenance connection.
    /// </summary>
    public class TerminalForceDisconnectNotification : Message
    {
        /// <summary>Terminal id.</summary>
        public string TerminalId { get; set; }

        /// <summary>Type.</summary>
        public DisconnectType Type { get; set; }

        /// <summary>The message as this kind, or null.</summary>
        public static TerminalForceDisconnectNotification Convert(Message message) => message as TerminalForceDisconnectNotification;
    }
}

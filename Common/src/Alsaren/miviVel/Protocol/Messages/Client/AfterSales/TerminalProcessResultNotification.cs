using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using System.Threading.Tasks;

namespace Alsaren.miviVel.Protocol.Messages.Client.AfterSales
{
    /// <summary>
    /// The result of a maintenance task, by kind.
    /// </summary>
    public class TerminalProcessResultNotification : Message
    {
        /// <summary>Terminal id.</summary>
        public string TerminalId { get; set; }

        /// <summary>Remote maintenance type.</summary>
        public RemoteMaintenanceType RemoteMaintenanceType { get; set; }

        /// <summary>Content.</summary>
        public string Content { get; set; }

        /// <summary>File data.</summary>
        public byte[] FileData { get; set; }

        /// <summary>Is success.</summary>
        public bool IsSuccess { get; set; }

        /// <summary>Result.</summary>
        public string Result { get; set; }

        /// <summary>The message as this kind, or null.</summary>
        public static TerminalProcessResultNotification Convert(Message message) => message as TerminalProcessResultNotification;
    }
}

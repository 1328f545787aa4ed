using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using System.Threading.Tasks;

namespace Alsaren.miviVel.Protocol.Messages.Client.AfterSales
{
    /// <summary>
    /// A terminal's screenshot.
    /// </summary>
    public class UpdateTerminalScreenShotNotification : Message
    {
        /// <summary>Terminal id.</summary>
        public string TerminalId { get; set; }

        /// <summary>File data.</summary>
        public byte[] FileData { get; set; }

        /// <summary>Failed.</summary>
        public bool Failed { get; set; }

        /// <summary>The message as this kind, or null.</summary>
        public static UpdateTerminalScreenShotNotification Convert(Message message) => message as UpdateTerminalScreenShotNotification;
    }
}

using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using System.Threading.Tasks;

namespace Alsaren.miviVel.Protocol.Messages.Client.AfterSales
{
    /// <summary>
    /// A terminal's API call finished.
    /// </summary>
    public class UpdateApiNotification : Message
    {
        /// <summary>Terminal id.</summary>
        public string TerminalId { get; set; }

        /// <summary>Api content.</summary>
        public string ApiContent { get; set; }

        /// <summary>Failed.</summary>
        public bool Failed { get; set; }

        /// <summary>The message as this kind, or null.</summary>
        public static UpdateApiNotification Convert(Message message) => message as UpdateApiNotification;
    }
}

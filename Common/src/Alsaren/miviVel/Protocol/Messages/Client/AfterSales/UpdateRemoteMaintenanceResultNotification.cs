using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using System.Threading.Tasks;

namespace Alsaren.miviVel.Protocol.Messages.Client.AfterSales
{
    /// <summary>
    /// The result of a remote maintenance query.
    /// </summary>
    public class UpdateRemoteMaintenanceResultNotification : Message
    {
        /// <summary>Terminal id.</summary>
        public string TerminalId { get; set; }

        /// <summary>Content.</summary>
        public string Content { get; set; }

        /// <summary>Failed.</summary>
        public bool Failed { get; set; }

        /// <summary>Remote maintenance action type.</summary>
        public string RemoteMaintenanceActionType { get; set; }

        /// <summary>The message as this kind, or null.</summary>
        public static UpdateRemoteMaintenanceResultNotification Convert(Message message) => message as UpdateRemoteMaintenanceResultNotification;
    }
}

using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using System.Threading.Tasks;

namespace Alsaren.miviVel.Protocol.Messages.Client.AfterSales
{
    /// <summary>
    /// A terminal's probe application settings (XML).
    /// </summary>
    public class UpdateProbeApplicationSettingNotification : Message
    {
        /// <summary>Terminal id.</summary>
        public string TerminalId { get; set; }

        /// <summary>Content.</summary>
        public string Content { get; set; }

        /// <summary>Failed.</summary>
        public bool Failed { get; set; }

        /// <summary>The message as this kind, or null.</summary>
        public static UpdateProbeApplicationSettingNotification Convert(Message message) => message as UpdateProbeApplicationSettingNotification;
    }
}

using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.LiveTalking
{
    /// <summary>
    /// Invited members did not answer in time.
    /// </summary>
    public class ChatPendingMemberTimeoutNotification : Message
    {
        /// <summary>The members.</summary>
        public List<string> UserIds { get; set; } = new List<string>();
    }
}

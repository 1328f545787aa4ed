using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.LiveTalking
{
    /// <summary>
    /// A member stopped answering heartbeats.
    /// </summary>
    public class ChatMemberHeartbeatStatusNotification : Message
    {
        /// <summary>Heart beat member id.</summary>
        public string HeartBeatMemberId { get; set; }
    }
}

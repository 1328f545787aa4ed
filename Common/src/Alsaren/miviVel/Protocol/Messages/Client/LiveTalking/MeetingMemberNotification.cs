using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.LiveTalking
{
    /// <summary>
    /// Members joined or left the meeting.
    /// </summary>
    public class MeetingMemberNotification : Message
    {
        /// <summary>The members.</summary>
        public List<MeetingMemberMessage> Members { get; set; } = new List<MeetingMemberMessage>();
    }
}

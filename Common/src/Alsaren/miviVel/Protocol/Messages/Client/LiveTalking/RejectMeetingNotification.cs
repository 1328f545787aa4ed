using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.LiveTalking
{
    /// <summary>
    /// A member rejected the meeting.
    /// </summary>
    public class RejectMeetingNotification : Message
    {
        /// <summary>User id.</summary>
        public string UserId { get; set; }
    }
}

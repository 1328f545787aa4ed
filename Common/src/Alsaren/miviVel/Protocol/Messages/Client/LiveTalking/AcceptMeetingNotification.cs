using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.LiveTalking
{
    /// <summary>
    /// A member accepted the meeting.
    /// </summary>
    public class AcceptMeetingNotification : Message
    {
        /// <summary>Subscriber id.</summary>
        public string SubscriberId { get; set; }

        /// <summary>Push live state.</summary>
        public LiveStates PushLiveState { get; set; }
    }
}

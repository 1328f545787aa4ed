using System;
using System.Collections.Generic;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.Community;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Protocol.Messages.Client.LiveTalking;
using Alsaren.miviVel.Push.Configuration;

namespace Alsaren.miviVel.Common.Client.Managers.Community
{
    /// <summary>
    /// The side that started the meeting.
    /// </summary>
    public class MeetingInitiator : MeetingParticipant
    {
        /// <summary>Raised when a member accepted.</summary>
        public event EventHandler<AcceptMeetingNotification> AcceptMeetingNotificationArrived;

        /// <summary>Raised when an invited member is not online.</summary>
        public event EventHandler<MeetingMemberInfo> MeetingMemberInfoNotOnlineArrived;
    }
}

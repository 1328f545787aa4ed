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
    /// The side invited to the meeting.
    /// </summary>
    public class MeetingRecipient : MeetingParticipant
    {
        /// <summary>Raised when the meeting started.</summary>
        public event EventHandler<ConsultationInfo> StartMeetingNotificationArrived;

        /// <summary>Raised when this side accepted the meeting.</summary>
        public event EventHandler<ConsultationInfo> RecipientAcceptedMeetingArrived;

        /// <summary>
        /// The meeting this side was invited to and is in: none, as this client takes no meeting
        /// invitations (talks it joins are the ones it starts).
        /// </summary>
        public ConsultationInfo GetCurrentMeetingInfo()
        {
            return null;
        }
    }
}

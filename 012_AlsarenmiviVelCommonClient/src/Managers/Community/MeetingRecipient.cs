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
    public abstract class MeetingRecipient : MeetingParticipant
    {

        /// <summary>Raised when the meeting started.</summary>
        public abstract event EventHandler<ConsultationInfo> StartMeetingNotificationArrived;
    }
}

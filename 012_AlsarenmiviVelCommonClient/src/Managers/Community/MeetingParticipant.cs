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
    /// A side of a meeting (initiator or recipient) and the notifications it gets.
    /// </summary>
    public class MeetingParticipant
    {
        /// <summary>Raised when a member rejected.</summary>
        public event EventHandler<RejectMeetingNotification> RejectMeetingNotificationArrived;

        /// <summary>Raised when members joined or left.</summary>
        public event EventHandler<MeetingMemberNotification> MeetingMemberNotificationArrived;

        /// <summary>Raised when a member stopped answering.</summary>
        public event EventHandler<ChatMemberHeartbeatStatusNotification> ChatMemberHeartbeatStatusNotificationArrived;

        /// <summary>Raised with a member's id and the reason when the member left.</summary>
        public event Action<string, int> RemoteUserLeaveRoomArrived;

        /// <summary>Raised when invited members did not answer.</summary>
        public event EventHandler<ChatPendingMemberTimeoutNotification> ChatPendingMemberTimeoutNotificationArrived;

        /// <summary>Raised when the other side hung up.</summary>
        public event EventHandler<HangupNotification> HangupNotificationArrived;
    }
}

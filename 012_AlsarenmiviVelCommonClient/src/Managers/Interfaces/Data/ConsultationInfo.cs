using System;
using System.Collections.Generic;
using Alsaren.miviVel.Protocol.Messages.Client.LiveTalking;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.Community;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data
{
    /// <summary>
    /// The running consultation meeting.
    /// </summary>
    public class ConsultationInfo
    {
        /// <summary>Its members.</summary>
        public List<MeetingMemberInfo> MeetingMemberInfos { get; set; } = new List<MeetingMemberInfo>();

        /// <summary>The terminal scanning the patient.</summary>
        public TerminalInfo TerminalInfo { get; set; }

        /// <summary>How the meeting talks.</summary>
        public LiveTalkingMode LiveTalkingMode { get; set; }

        /// <summary>The meeting's chat table.</summary>
        public LocalChatTable ChatTable { get; set; }

        /// <summary>This client's role in the meeting.</summary>
        public MeetingRoleType ChatRole { get; set; }
    }
}

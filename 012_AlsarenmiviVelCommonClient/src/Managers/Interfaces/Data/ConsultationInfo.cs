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
    }
}

using System;
using System.Collections.Generic;
using Alsaren.miviVel.Protocol.Messages.Client.LiveTalking;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.Community
{
    /// <summary>
    /// A member of the running meeting.
    /// </summary>
    public class MeetingMemberInfo
    {
        /// <summary>Id.</summary>
        public string Id { get; set; }

        /// <summary>Name.</summary>
        public string Name { get; set; }

        /// <summary>Role type.</summary>
        public MeetingRoleType RoleType { get; set; }

        /// <summary>State.</summary>
        public LiveStates State { get; set; }
    }
}

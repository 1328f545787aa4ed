using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.LiveTalking
{
    /// <summary>
    /// A meeting member as a notification carries it.
    /// </summary>
    public class MeetingMemberMessage
    {
        /// <summary>Id.</summary>
        public string Id { get; set; }

        /// <summary>Name.</summary>
        public string Name { get; set; }

        /// <summary>Role type.</summary>
        public MeetingRoleType RoleType { get; set; }

        /// <summary>Operation type.</summary>
        public ClientMessageOperationType OperationType { get; set; }

        /// <summary>Whether the member pushes live video.</summary>
        public LiveStates PushLiveState { get; set; }
    }
}

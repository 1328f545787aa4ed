using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.LiveTalking
{
    /// <summary>
    /// A member's role in a meeting.
    /// </summary>
    public enum MeetingRoleType
    {
        /// <summary>Initiator.</summary>
        Initiator,

        /// <summary>Recipient.</summary>
        Recipient,

        /// <summary>Pictrue.</summary>
        Pictrue,

        /// <summary>Expert.</summary>
        Expert,

        /// <summary>Terminal.</summary>
        Terminal,

        /// <summary>Forward.</summary>
        Forward,

        /// <summary>Observer.</summary>
        Observer,
    }
}

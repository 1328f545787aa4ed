using System;
using System.Collections.Generic;
using Alsaren.miviVel.Protocol.Messages.Client.LiveTalking;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.Community
{
    /// <summary>
    /// A member's drawing on the interactive board arrived.
    /// </summary>
    public class InteractiveBoardInfo
    {
        /// <summary>The member whose video is drawn on.</summary>
        public string ChatSubscriberId { get; set; }

        /// <summary>The member drawing.</summary>
        public string SubscriberId { get; set; }

        /// <summary>The drawing.</summary>
        public string JsonData { get; set; }
    }
}

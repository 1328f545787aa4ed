using System;
using System.Collections.Generic;
using Alsaren.miviVel.Protocol.Messages.Client.LiveTalking;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.Community
{
    /// <summary>
    /// Clears the drawings on a member's video for the members.
    /// </summary>
    public class ClearInteractiveBoardData
    {
        /// <summary>User ids.</summary>
        public List<string> UserIds { get; set; }

        /// <summary>Chat subscriber id.</summary>
        public string ChatSubscriberId { get; set; }
    }
}

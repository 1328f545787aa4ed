using System.Collections.Generic;

namespace Alsaren.miviVel.Protocol.Messages.Client.Community
{
    /// <summary>
    /// A group and its members.
    /// </summary>
    public class GroupMessage
    {
        /// <summary>Id.</summary>
        public string Id { get; set; }

        /// <summary>Name.</summary>
        public string Name { get; set; }

        /// <summary>The members.</summary>
        public List<GroupMemberMessage> Members { get; set; } = new List<GroupMemberMessage>();
    }
}

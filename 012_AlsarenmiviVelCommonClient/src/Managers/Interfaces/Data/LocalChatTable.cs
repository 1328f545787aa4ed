using System;
using System.Collections.Generic;
using Alsaren.miviVel.Protocol.Messages.Client.LiveTalking;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.Community;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data
{
    /// <summary>
    /// A chat table (a conversation or group) kept on this machine.
    /// </summary>
    public class LocalChatTable
    {
        /// <summary>Id.</summary>
        public string Id { get; set; }

        /// <summary>The table's members.</summary>
        public List<LocalTableMember> TableMembers { get; set; } = new List<LocalTableMember>();
    }
}

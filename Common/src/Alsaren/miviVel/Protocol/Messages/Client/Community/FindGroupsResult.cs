using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.Community
{
    /// <summary>
    /// The account's groups.
    /// </summary>
    public class FindGroupsResult : Message
    {
        /// <summary>The groups.</summary>
        public List<GroupMessage> Groups { get; set; } = new List<GroupMessage>();
    }
}

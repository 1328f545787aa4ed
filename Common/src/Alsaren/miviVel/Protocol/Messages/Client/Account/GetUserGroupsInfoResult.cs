using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.Account
{
    /// <summary>
    /// One page of user groups.
    /// </summary>
    public class GetUserGroupsInfoResult : Message
    {
        /// <summary>The groups.</summary>
        public List<ApplicationInfoMessage> UserGroups { get; set; } = new List<ApplicationInfoMessage>();

        /// <summary>
        /// The message as a GetUserGroupsInfoResult, or null when it is another message.
        /// </summary>
        public static GetUserGroupsInfoResult Convert(Message message)
        {
            return message as GetUserGroupsInfoResult;
        }
    }
}

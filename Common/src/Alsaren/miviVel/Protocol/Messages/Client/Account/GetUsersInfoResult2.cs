using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.Account
{
    /// <summary>
    /// One page of users.
    /// </summary>
    public class GetUsersInfoResult2 : Message
    {
        /// <summary>The users.</summary>
        public List<ApplicationInfoMessage> Users { get; set; } = new List<ApplicationInfoMessage>();

        /// <summary>
        /// The message as a GetUsersInfoResult2, or null when it is another message.
        /// </summary>
        public static GetUsersInfoResult2 Convert(Message message)
        {
            return message as GetUsersInfoResult2;
        }
    }
}

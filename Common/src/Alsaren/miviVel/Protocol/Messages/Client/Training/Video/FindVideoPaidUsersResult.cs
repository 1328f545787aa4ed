using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.Training.Video
{
    /// <summary>
    /// One page of the users who paid for a video.
    /// </summary>
    public class FindVideoPaidUsersResult : Message
    {
        /// <summary>The users.</summary>
        public List<PaidUserMessage> UserMessages { get; set; } = new List<PaidUserMessage>();

        /// <summary>
        /// The message as a FindVideoPaidUsersResult, or null when it is another message.
        /// </summary>
        public static FindVideoPaidUsersResult Convert(Message message)
        {
            return message as FindVideoPaidUsersResult;
        }
    }
}

using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.Training.Video
{
    /// <summary>
    /// The users who watched a video.
    /// </summary>
    public class FindVideoBrowsedUsersResult2 : Message
    {
        /// <summary>The users.</summary>
        public List<BrowsedUserMessage2> UserMessages { get; set; } = new List<BrowsedUserMessage2>();

        /// <summary>
        /// The message as a FindVideoBrowsedUsersResult2, or null when it is another message.
        /// </summary>
        public static FindVideoBrowsedUsersResult2 Convert(Message message)
        {
            return message as FindVideoBrowsedUsersResult2;
        }
    }
}

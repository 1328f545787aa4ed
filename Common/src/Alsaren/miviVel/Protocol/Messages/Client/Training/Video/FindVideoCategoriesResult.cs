using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.Training.Video
{
    /// <summary>
    /// The video categories.
    /// </summary>
    public class FindVideoCategoriesResult : Message
    {
        /// <summary>The categories.</summary>
        public List<VideoCategoryMessage> VideoCategories { get; set; } = new List<VideoCategoryMessage>();

        /// <summary>
        /// The message as a FindVideoCategoriesResult, or null when it is another message.
        /// </summary>
        public static FindVideoCategoriesResult Convert(Message message)
        {
            return message as FindVideoCategoriesResult;
        }
    }
}

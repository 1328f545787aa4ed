using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.Training.Video
{
    /// <summary>
    /// The second-level categories of one category.
    /// </summary>
    public class FindFullVideoCategoriesResult : Message
    {
        /// <summary>The categories.</summary>
        public List<VideoCategoryMessage> VideoCategories { get; set; } = new List<VideoCategoryMessage>();

        /// <summary>
        /// The message as a FindFullVideoCategoriesResult, or null when it is another message.
        /// </summary>
        public static FindFullVideoCategoriesResult Convert(Message message)
        {
            return message as FindFullVideoCategoriesResult;
        }
    }
}

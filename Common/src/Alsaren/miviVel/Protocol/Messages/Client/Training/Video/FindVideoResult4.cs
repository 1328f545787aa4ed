using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using Alsaren.miviVel.Protocol.Infrastructures;

namespace Alsaren.miviVel.Protocol.Messages.Client.Training.Video
{
    /// <summary>
    /// The details of one video.
    /// </summary>
    public class FindVideoResult4 : Message
    {
        /// <summary>The title.</summary>
        public string Title { get; set; }

        /// <summary>The description.</summary>
        public string Description { get; set; }

        /// <summary>Who may watch it.</summary>
        public VideoPermissions Permissions { get; set; }

        /// <summary>The linked users, groups, courses or classes.</summary>
        public List<VideoLinkItemMessage> VideoLinkItems { get; set; } = new List<VideoLinkItemMessage>();

        /// <summary>The poster's storage token.</summary>
        public string PosterToken { get; set; }

        /// <summary>The categories, the video's marked.</summary>
        public List<VideoCategoryMessage> VideoCategories { get; set; } = new List<VideoCategoryMessage>();

        /// <summary>The second-level categories, the video's marked.</summary>
        public List<VideoCategoryMessage> VideoSecoundCategories { get; set; } = new List<VideoCategoryMessage>();

        /// <summary>The price's currency.</summary>
        public CurrencyType CurrencyType { get; set; }

        /// <summary>The price.</summary>
        public float Price { get; set; }

        /// <summary>
        /// The message as a FindVideoResult4, or null when it is another message.
        /// </summary>
        public static FindVideoResult4 Convert(Message message)
        {
            return message as FindVideoResult4;
        }
    }
}

using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.Training.Video
{
    /// <summary>
    /// One page of videos.
    /// </summary>
    public class FindVideosResult4 : Message
    {
        /// <summary>The videos.</summary>
        public List<VideoMessage4> VideoMessages { get; set; } = new List<VideoMessage4>();

        /// <summary>All videos the search finds.</summary>
        public int TotalCount { get; set; }

        /// <summary>
        /// The message as a FindVideosResult4, or null when it is another message.
        /// </summary>
        public static FindVideosResult4 Convert(Message message)
        {
            return message as FindVideosResult4;
        }
    }
}

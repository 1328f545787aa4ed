using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.Training.Video
{
    /// <summary>
    /// A video category.
    /// </summary>
    public class VideoCategoryMessage : Message
    {
        /// <summary>The category's id.</summary>
        public string Id { get; set; }

        /// <summary>The category's name.</summary>
        public string Name { get; set; }

        /// <summary>True when the video is in the category.</summary>
        public bool IsSelected { get; set; }
    }
}

using Alsaren.IUS.Common.Network.Transfer;
using Alsaren.miviVel.Protocol.Infrastructures;

namespace Alsaren.miviVel.Protocol.Messages.Client.Training.Video
{
    /// <summary>
    /// A user, group, course or class a video is linked to.
    /// </summary>
    public class VideoLinkItemMessage : Message
    {
        /// <summary>The item's id.</summary>
        public string Id { get; set; }

        /// <summary>The item's name.</summary>
        public string Name { get; set; }

        /// <summary>The kind of item.</summary>
        public VideoLinkItemType ItemType { get; set; }
    }
}

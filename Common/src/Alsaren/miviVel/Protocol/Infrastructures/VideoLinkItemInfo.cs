namespace Alsaren.miviVel.Protocol.Infrastructures
{
    /// <summary>
    /// A user, group, course or class a video is linked to.
    /// </summary>
    public class VideoLinkItemInfo
    {
        /// <summary>The item's id.</summary>
        public string Id { get; set; }

        /// <summary>The item's name.</summary>
        public string Name { get; set; }

        /// <summary>What kind of item it is.</summary>
        public VideoLinkItemType ItemType { get; set; }
    }
}

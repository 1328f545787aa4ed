using System;
using Alsaren.IUS.Common.Network.Transfer;
using Alsaren.miviVel.Protocol.Infrastructures;

namespace Alsaren.miviVel.Protocol.Messages.Client.Training.Video
{
    /// <summary>
    /// One video of a list.
    /// </summary>
    public class VideoMessage4 : Message
    {
        /// <summary>The video's id.</summary>
        public string Id { get; set; }

        /// <summary>The title.</summary>
        public string Title { get; set; }

        /// <summary>Who may watch it.</summary>
        public VideoPermissions Permissions { get; set; }

        /// <summary>When it was added (UTC).</summary>
        public DateTime CreateTime { get; set; }

        /// <summary>The price's currency.</summary>
        public CurrencyType CurrencyType { get; set; }

        /// <summary>The price.</summary>
        public float Price { get; set; }

        /// <summary>How many users watched it.</summary>
        public int BrowsedUserCount { get; set; }

        /// <summary>The video's address.</summary>
        public string Url { get; set; }

        /// <summary>Who added it.</summary>
        public string CreatorId { get; set; }
    }
}

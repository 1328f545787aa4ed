using System;
using System.Collections.Generic;
using Alsaren.miviVel.Protocol.Infrastructures;
using Alsaren.miviVel.Protocol.Messages.Client;

namespace Alsaren.miviVel.Protocol.Messages.Client.Training.Video
{
    /// <summary>
    /// Adds a video, or updates the one with the given id.
    /// </summary>
    public class UploadVideoRequest4 : ClientRequestMessage
    {
        /// <summary>The video's id; empty for a new video.</summary>
        public string Id { get; set; }

        /// <summary>The title.</summary>
        public string Title { get; set; }

        /// <summary>The poster's storage token.</summary>
        public string PosterToken { get; set; }

        /// <summary>The length in seconds.</summary>
        public int Duration { get; set; }

        /// <summary>The description.</summary>
        public string Description { get; set; }

        /// <summary>The uploaded file's address.</summary>
        public string Url { get; set; }

        /// <summary>How prominently it is listed.</summary>
        public VideoImportance Importance { get; set; }

        /// <summary>Who adds it.</summary>
        public string CreatorId { get; set; }

        /// <summary>Who may watch it.</summary>
        public VideoPermissions Permissions { get; set; }

        /// <summary>When it was added (UTC).</summary>
        public DateTime CreateTime { get; set; }

        /// <summary>When it was changed (UTC).</summary>
        public DateTime UpdateTime { get; set; }

        /// <summary>The linked items.</summary>
        public List<UploadVideoLinkItemInfoMessage> VideoLinkItemInfoMessages { get; set; } = new List<UploadVideoLinkItemInfoMessage>();

        /// <summary>The categories.</summary>
        public List<string> VideoCategoryIds { get; set; } = new List<string>();

        /// <summary>The second-level categories.</summary>
        public List<string> VideoSecoundCategoryIds { get; set; } = new List<string>();

        /// <summary>The price's currency.</summary>
        public CurrencyType CurrencyType { get; set; }

        /// <summary>The price.</summary>
        public float Price { get; set; }
    }
}

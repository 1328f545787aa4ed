using Alsaren.miviVel.Protocol.Messages.Client;

namespace Alsaren.miviVel.Protocol.Messages.Client.Training.Video
{
    /// <summary>
    /// Lists one page of videos.
    /// </summary>
    public class FindVideosRequest5 : ClientRequestMessage
    {
        /// <summary>The account whose videos are listed.</summary>
        public string UserId { get; set; }

        /// <summary>The search.</summary>
        public FindVideoFilterMessage VideoFilter { get; set; }
    }
}

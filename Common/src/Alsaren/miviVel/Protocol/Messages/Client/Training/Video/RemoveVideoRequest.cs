using Alsaren.miviVel.Protocol.Messages.Client;

namespace Alsaren.miviVel.Protocol.Messages.Client.Training.Video
{
    /// <summary>
    /// Deletes a video.
    /// </summary>
    public class RemoveVideoRequest : ClientRequestMessage
    {
        /// <summary>The video's id.</summary>
        public string Id { get; set; }
    }
}

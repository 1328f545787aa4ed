using Alsaren.miviVel.Protocol.Messages.Client;

namespace Alsaren.miviVel.Protocol.Messages.Client.Training.Video
{
    /// <summary>
    /// Asks the details of one video.
    /// </summary>
    public class FindVideoRequest5 : ClientRequestMessage
    {
        /// <summary>The video's id.</summary>
        public string Id { get; set; }
    }
}

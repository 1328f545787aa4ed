using Alsaren.miviVel.Protocol.Messages.Client;

namespace Alsaren.miviVel.Protocol.Messages.Client.Training.Video
{
    /// <summary>
    /// Lists every user who watched a video.
    /// </summary>
    public class FindVideoAllBrowsedUsersRequest2 : ClientRequestMessage
    {
        /// <summary>The video's id.</summary>
        public string Id { get; set; }
    }
}

using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.Teaching
{
    /// <summary>
    /// The answer to a CourseChatRequest.
    /// </summary>
    public class CourseChatResult : Message
    {
        /// <summary>Whether the guest (or the server) accepted.</summary>
        public bool Accepted { get; set; }

        /// <summary>Where the guest's live video is pulled from, once accepted.</summary>
        public string PullUrl { get; set; }
    }
}

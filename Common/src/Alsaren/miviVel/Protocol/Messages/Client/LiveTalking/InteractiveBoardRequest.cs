using System.Collections.Generic;

namespace Alsaren.miviVel.Protocol.Messages.Client.LiveTalking
{
    /// <summary>
    /// Sends a drawing on a member's video (or clears them) to the members; the answer is a ResultMessage.
    /// </summary>
    public class InteractiveBoardRequest : ClientRequestMessage
    {
        /// <summary>The members sent to.</summary>
        public List<string> UserIds { get; set; } = new List<string>();

        /// <summary>The member whose video is drawn on.</summary>
        public string ChatSubscriberId { get; set; }

        /// <summary>The drawing; null clears the drawings.</summary>
        public string JsonData { get; set; }
    }
}

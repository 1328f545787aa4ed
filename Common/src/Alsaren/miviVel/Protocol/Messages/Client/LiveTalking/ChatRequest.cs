using System.Collections.Generic;

namespace Alsaren.miviVel.Protocol.Messages.Client.LiveTalking
{
    /// <summary>
    /// Signalling of a live talk (chat or meeting): request, leave or open the terminal again; the answer is a LiveStateResult.
    /// </summary>
    public class ChatRequest : ClientRequestMessage
    {
        /// <summary>The chat table talked in.</summary>
        public string TableId { get; set; }

        /// <summary>The members asked.</summary>
        public List<string> MemberIds { get; set; } = new List<string>();

        /// <summary>The terminal shown, if any.</summary>
        public string TerminalId { get; set; }

        /// <summary>How the talk runs.</summary>
        public LiveTalkingMode Mode { get; set; }

        /// <summary>Request (Add), cancel or leave (Delete), open the terminal again (Update).</summary>
        public ClientMessageOperationType Operation { get; set; }

        /// <summary>Whether leaving ends the talk for all.</summary>
        public bool EndForAll { get; set; }
    }
}

using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.Lorvizo.TerminalDatas
{
    /// <summary>
    /// An image or video of a case the user creates, with its file.
    /// </summary>
    public class CaseImageMessage : Message
    {
        /// <summary>Id (the exam data's).</summary>
        public string Id { get; set; }

        /// <summary>The AI model to run on it.</summary>
        public string AiType { get; set; }

        /// <summary>Whether it is a video.</summary>
        public bool IsVideo { get; set; }

        /// <summary>The file's bytes.</summary>
        public byte[] Data { get; set; }
    }
}

using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.Lorvizo.TerminalDatas
{
    /// <summary>
    /// Asks for a part of an exam data's file.
    /// </summary>
    public class DownloadExamDataRequest : Message
    {
        /// <summary>The exam data.</summary>
        public string ExamDataId { get; set; }

        /// <summary>Where the part starts.</summary>
        public long Offset { get; set; }

        /// <summary>The most bytes wanted.</summary>
        public int Length { get; set; }
    }
}

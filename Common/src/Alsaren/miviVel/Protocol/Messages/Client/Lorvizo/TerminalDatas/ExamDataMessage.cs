using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.Lorvizo.TerminalDatas
{
    /// <summary>
    /// An image or cine of an exam, as the server keeps it.
    /// </summary>
    public class ExamDataMessage : Message
    {
        /// <summary>Id.</summary>
        public string Id { get; set; }

        /// <summary>The exam record it belongs to.</summary>
        public string ExamRecordId { get; set; }

        /// <summary>Its place in the exam.</summary>
        public int Index { get; set; }

        /// <summary>Whether it is a cine.</summary>
        public bool IsMovie { get; set; }

        /// <summary>The exam application, or the AI model of a created case.</summary>
        public string Application { get; set; }

        /// <summary>The file kind (the client's VidType value).</summary>
        public int DataType { get; set; }

        /// <summary>The file's length in bytes.</summary>
        public long Size { get; set; }
    }
}

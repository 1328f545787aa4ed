using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.Lorvizo.TerminalDatas
{
    /// <summary>
    /// Asks whether an exam record's report is finished.
    /// </summary>
    public class CheckRecordFinishedRequest : Message
    {
        /// <summary>The exam record.</summary>
        public string ExamRecordId { get; set; }
    }
}

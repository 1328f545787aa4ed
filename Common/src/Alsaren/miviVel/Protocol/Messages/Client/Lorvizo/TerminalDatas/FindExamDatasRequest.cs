using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.Lorvizo.TerminalDatas
{
    /// <summary>
    /// Asks for the data of an exam record.
    /// </summary>
    public class FindExamDatasRequest : ClientRequestMessage
    {
        /// <summary>The exam record.</summary>
        public string ExamRecordId { get; set; }
    }
}

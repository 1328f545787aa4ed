using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.Lorvizo.TerminalDatas
{
    /// <summary>
    /// The exam record a created case got.
    /// </summary>
    public class CreateCaseResult : Message
    {
        /// <summary>Exam record id.</summary>
        public string ExamRecordId { get; set; }

        /// <summary>The message as this kind, or null.</summary>
        public static CreateCaseResult Convert(Message message) => message as CreateCaseResult;
    }
}

using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.Lorvizo.TerminalDatas
{
    /// <summary>
    /// Whether an exam record's report is finished.
    /// </summary>
    public class CheckRecordFinishedResult : Message
    {
        /// <summary>Finished.</summary>
        public bool IsFinished { get; set; }

        /// <summary>The message as this kind, or null.</summary>
        public static CheckRecordFinishedResult Convert(Message message) => message as CheckRecordFinishedResult;
    }
}

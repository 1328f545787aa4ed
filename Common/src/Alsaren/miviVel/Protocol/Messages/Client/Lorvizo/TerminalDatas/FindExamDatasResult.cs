using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.Lorvizo.TerminalDatas
{
    /// <summary>
    /// The data of an exam record and the average of their quality-control scores.
    /// </summary>
    public class FindExamDatasResult : Message
    {
        /// <summary>The data, by index.</summary>
        public List<ExamDataMessage> ExamDatas { get; set; }

        /// <summary>The average total score over the scored data; 0 when none is scored.</summary>
        public double AverageScore { get; set; }

        /// <summary>How many of the data are scored.</summary>
        public int ScoredCount { get; set; }

        /// <summary>The message as this kind, or null.</summary>
        public static FindExamDatasResult Convert(Message message) => message as FindExamDatasResult;
    }
}

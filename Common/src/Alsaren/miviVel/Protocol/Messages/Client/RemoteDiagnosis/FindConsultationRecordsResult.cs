using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using Alsaren.miviVel.Protocol.Infrastructures;

namespace Alsaren.miviVel.Protocol.Messages.Client.RemoteDiagnosis
{
    /// <summary>
    /// The consultations found, latest appointment first.
    /// </summary>
    public class FindConsultationRecordsResult : Message
    {
        /// <summary>The consultations.</summary>
        public List<ConsultationRecordMessage> Records { get; set; } = new List<ConsultationRecordMessage>();

        /// <summary>The message as this kind, or null.</summary>
        public static FindConsultationRecordsResult Convert(Message message) => message as FindConsultationRecordsResult;
    }
}

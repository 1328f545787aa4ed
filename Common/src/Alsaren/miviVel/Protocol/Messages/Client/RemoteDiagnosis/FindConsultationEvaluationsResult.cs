using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using Alsaren.miviVel.Protocol.Infrastructures;

namespace Alsaren.miviVel.Protocol.Messages.Client.RemoteDiagnosis
{
    /// <summary>
    /// The evaluations found (consultation id, grade, feedback; no account data).
    /// </summary>
    public class FindConsultationEvaluationsResult : Message
    {
        /// <summary>The evaluations.</summary>
        public List<AddConsultationEvaluateRequest> Evaluations { get; set; } = new List<AddConsultationEvaluateRequest>();

        /// <summary>The message as this kind, or null.</summary>
        public static FindConsultationEvaluationsResult Convert(Message message) => message as FindConsultationEvaluationsResult;
    }
}

using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using Alsaren.miviVel.Protocol.Infrastructures;

namespace Alsaren.miviVel.Protocol.Messages.Client.RemoteDiagnosis
{
    /// <summary>
    /// Evaluates a consultation; answered with a ResultMessage.
    /// </summary>
    public class AddConsultationEvaluateRequest : ClientRequestMessage
    {

        /// <summary>The consultation.</summary>
        public string ConsultationRecordId { get; set; }

        /// <summary>Grade (the client's EvaluateGrade values).</summary>
        public int EvaluateGrade { get; set; }

        /// <summary>Feedback.</summary>
        public string Feedback { get; set; }
    }
}

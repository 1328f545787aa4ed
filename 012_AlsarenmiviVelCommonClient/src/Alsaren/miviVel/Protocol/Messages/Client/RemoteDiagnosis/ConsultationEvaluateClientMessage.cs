using System;
using System.Collections.Generic;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.RemoteConsultation;

namespace Alsaren.miviVel.Protocol.Messages.Client.RemoteDiagnosis
{
    /// <summary>
    /// An evaluation of a consultation.
    /// </summary>
    public class ConsultationEvaluateClientMessage
    {
        /// <summary>Evaluate grade.</summary>
        public EvaluateGrade EvaluateGrade { get; set; }

        /// <summary>Feedback.</summary>
        public string Feedback { get; set; }
    }
}

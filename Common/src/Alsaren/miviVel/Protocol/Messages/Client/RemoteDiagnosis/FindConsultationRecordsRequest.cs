using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using Alsaren.miviVel.Protocol.Infrastructures;

namespace Alsaren.miviVel.Protocol.Messages.Client.RemoteDiagnosis
{
    /// <summary>
    /// Lists the account's consultations matching a filter, a page at a time.
    /// </summary>
    public class FindConsultationRecordsRequest : ClientRequestMessage
    {

        /// <summary>Keyword in the patient's name or id; empty for all.</summary>
        public string Keyword { get; set; }

        /// <summary>Earliest appointment time.</summary>
        public DateTime StartTime { get; set; }

        /// <summary>Latest appointment time.</summary>
        public DateTime EndTime { get; set; }

        /// <summary>Evaluation filter (the client's EvaluateGrade values: 0 all, 1 not evaluated, else that grade).</summary>
        public int EvaluateGrade { get; set; }

        /// <summary>Consultations to skip.</summary>
        public int Skip { get; set; }

        /// <summary>Consultations to answer at most.</summary>
        public int Take { get; set; }
    }
}

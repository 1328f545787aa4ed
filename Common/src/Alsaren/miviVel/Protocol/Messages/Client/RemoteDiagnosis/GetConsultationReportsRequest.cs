using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using Alsaren.miviVel.Protocol.Infrastructures;

namespace Alsaren.miviVel.Protocol.Messages.Client.RemoteDiagnosis
{
    /// <summary>
    /// Lists a consultation's reports.
    /// </summary>
    public class GetConsultationReportsRequest : ClientRequestMessage
    {

        /// <summary>The consultation.</summary>
        public string ConsultationRecordId { get; set; }
    }
}

using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using Alsaren.miviVel.Protocol.Infrastructures;

namespace Alsaren.miviVel.Protocol.Messages.Client.RemoteDiagnosis
{
    /// <summary>
    /// Creates a consultation (no id) or changes one; answered with a ResultMessage.
    /// </summary>
    public class SaveConsultationRecordRequest : ClientRequestMessage
    {

        /// <summary>The consultation.</summary>
        public ConsultationRecordMessage Record { get; set; }
    }
}

using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using Alsaren.miviVel.Protocol.Infrastructures;

namespace Alsaren.miviVel.Protocol.Messages.Client.RemoteDiagnosis
{
    /// <summary>
    /// Withdraws or ends a consultation; answered with a ResultMessage.
    /// </summary>
    public class ChangeConsultationStateRequest : ClientRequestMessage
    {

        /// <summary>The consultation.</summary>
        public string ConsultationRecordId { get; set; }

        /// <summary>The new state (the client's ConsultationState values).</summary>
        public int State { get; set; }
    }
}

using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using Alsaren.miviVel.Protocol.Infrastructures;

namespace Alsaren.miviVel.Protocol.Messages.Client.RemoteDiagnosis
{
    /// <summary>
    /// Arranges a consultation's time and expert; answered with a ResultMessage.
    /// </summary>
    public class ArrangeConsultationRequest : ClientRequestMessage
    {

        /// <summary>The consultation.</summary>
        public string ConsultationRecordId { get; set; }

        /// <summary>The arranged time.</summary>
        public DateTime AppointmentTime { get; set; }

        /// <summary>The expert; an empty id for none.</summary>
        public IdNameMessage Expert { get; set; }
    }
}

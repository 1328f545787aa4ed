using System;
using System.Collections.Generic;
using Alsaren.miviVel.Protocol.Infrastructures;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.RemoteConsultation
{
    /// <summary>
    /// A video recorded during a consultation.
    /// </summary>
    public class ConsultationRecordVideo
    {
        /// <summary>Id.</summary>
        public string Id { get; set; }

        /// <summary>Consultation record id.</summary>
        public string ConsultationRecordId { get; set; }

        /// <summary>Its first frame.</summary>
        public byte[] ImageBytes { get; set; }
    }
}

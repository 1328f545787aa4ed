using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using Alsaren.miviVel.Protocol.Infrastructures;
using Alsaren.miviVel.Protocol.Messages.Client.Report;

namespace Alsaren.miviVel.Protocol.Messages.Client.RemoteDiagnosis
{
    /// <summary>
    /// A consultation's reports, in the form the report service sends them.
    /// </summary>
    public class GetConsultationReportsResult : Message
    {
        /// <summary>The reports.</summary>
        public List<ReportMessage> Reports { get; set; } = new List<ReportMessage>();

        /// <summary>The message as this kind, or null.</summary>
        public static GetConsultationReportsResult Convert(Message message) => message as GetConsultationReportsResult;
    }
}

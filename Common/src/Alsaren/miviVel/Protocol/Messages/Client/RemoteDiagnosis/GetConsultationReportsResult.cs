using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;
using Alsaren.miviVel.Protocol.Infrastructures;

namespace Alsaren.miviVel.Protocol.Messages.Client.RemoteDiagnosis
{
    /// <summary>
    /// A consultation's reports, each as the JSON of the report model (with type names where the model has interfaces).
    /// </summary>
    public class GetConsultationReportsResult : Message
    {
        /// <summary>The reports.</summary>
        public List<string> Reports { get; set; } = new List<string>();

        /// <summary>The message as this kind, or null.</summary>
        public static GetConsultationReportsResult Convert(Message message) => message as GetConsultationReportsResult;
    }
}

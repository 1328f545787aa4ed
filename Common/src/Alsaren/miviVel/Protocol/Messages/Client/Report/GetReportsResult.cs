using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.Report
{
    /// <summary>
    /// The reports of an exam.
    /// </summary>
    public class GetReportsResult : Message
    {
        /// <summary>The reports.</summary>
        public List<ReportMessage> Reports { get; set; } = new List<ReportMessage>();

        /// <summary>The message as this kind, or null.</summary>
        public static GetReportsResult Convert(Message message) => message as GetReportsResult;
    }
}

using Alsaren.miviVel.Report.Models;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.Report
{
    /// <summary>
    /// A report with the AI diagnosis of its organ.
    /// </summary>
    public class ReportInfoWithAIStatus
    {
        /// <summary>The report.</summary>
        public ReportInfo ReportInfo { get; set; }

        /// <summary>The AI diagnosis of the report's organ.</summary>
        public AIDiagnosisRecordInfo AIStatusInfo { get; set; }
    }
}

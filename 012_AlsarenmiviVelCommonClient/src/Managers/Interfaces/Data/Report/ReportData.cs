using System.Collections.Generic;
using Alsaren.miviVel.Report.Models;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.Report
{
    /// <summary>
    /// The report being edited, with its exam and images.
    /// </summary>
    public class ReportData
    {
        /// <summary>The report.</summary>
        public ReportInfo NewReportInfo { get; set; }

        /// <summary>The exam record reported.</summary>
        public ExamRecord ExamRecord { get; set; }

        /// <summary>The images the report can show.</summary>
        public List<ReportImageInfo> Images { get; set; } = new List<ReportImageInfo>();

        /// <summary>Whether the report was generated anew (from the AI results).</summary>
        public bool IsNewGeneratedReportInfo { get; set; }
    }
}

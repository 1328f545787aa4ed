using Alsaren.Models.Base.ProbeAndApplications;

namespace Alsaren.Modules.ExamInfoModule
{
    /// <summary>
    /// What saved scan results are read back into: the exam and, when known, the scan.
    /// </summary>
    public class ScanNodeContext
    {
        /// <summary>Makes the context.</summary>
        public ScanNodeContext(ExamInfo examInfo, ScanInfo scanInfo = null)
        {
            ExamInfo = examInfo;
            ScanInfo = scanInfo;
        }

        /// <summary>The exam.</summary>
        public ExamInfo ExamInfo { get; private set; }

        /// <summary>The scan, or null.</summary>
        public ScanInfo ScanInfo { get; private set; }

        /// <summary>The id of the results of <paramref name="application"/> in <paramref name="exam"/>: one per application.</summary>
        public static string GenerateScanNodeId(ExamInfo exam, ApplicationInfo application)
        {
            return string.Format("{0:yyyyMMddHHmmss}_{1}", exam?.ExamDate, application?.Id);
        }

        /// <summary>The id of the results of <paramref name="scan"/>'s application in <paramref name="exam"/>.</summary>
        public static string GenerateScanNodeId(ExamInfo exam, ScanInfo scan)
        {
            return GenerateScanNodeId(exam, scan?.ApplicationInfo);
        }
    }
}

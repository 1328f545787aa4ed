using Alsaren.Models.Base.ProbeAndApplications;

namespace Alsaren.Modules.ExamInfoModule
{
    /// <summary>
    /// One scan of an exam: the exam and the application used.
    /// </summary>
    public class ScanInfo
    {
        /// <summary>Makes the scan.</summary>
        public ScanInfo(ExamInfo exam, ApplicationInfo application)
        {
            Exam = exam;
            ApplicationInfo = application;
        }

        /// <summary>The exam.</summary>
        public ExamInfo Exam { get; private set; }

        /// <summary>The application used.</summary>
        public ApplicationInfo ApplicationInfo { get; private set; }
    }
}

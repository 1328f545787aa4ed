namespace Alsaren.Modules.ExamInfoModule
{
    /// <summary>
    /// General measurements of an exam.
    /// </summary>
    public class GeneralExamInfo
    {
        /// <summary>Body surface area in m², when known.</summary>
        public double? BSA { get; set; }
    }
}

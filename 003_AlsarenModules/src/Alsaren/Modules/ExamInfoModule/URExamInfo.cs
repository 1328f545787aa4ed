namespace Alsaren.Modules.ExamInfoModule
{
    /// <summary>
    /// Urology information of an exam.
    /// </summary>
    public class URExamInfo
    {
        /// <summary>PSA in ng/ml, when known.</summary>
        public double? PSA { get; set; }

        /// <summary>The PPSA coefficient, when known.</summary>
        public double? PPSACoefficient { get; set; }
    }
}

using System;

namespace Alsaren.Modules.ExamInfoModule
{
    /// <summary>
    /// The patient of an exam.
    /// </summary>
    public class PatientInfo
    {
        /// <summary>The birthday, when known.</summary>
        public DateTime? BirthDay { get; set; }
    }
}

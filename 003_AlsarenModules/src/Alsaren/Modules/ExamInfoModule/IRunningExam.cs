using System;

namespace Alsaren.Modules.ExamInfoModule
{
    /// <summary>
    /// The exam being performed.
    /// </summary>
    public interface IRunningExam
    {
        /// <summary>The current exam, or null.</summary>
        ExamInfo CurrentExam { get; }

        /// <summary>Raised when another exam became current.</summary>
        event EventHandler CurrentExamChanged;

        /// <summary>Opens an exam when none is current.</summary>
        void EnsureCurrentExamAvailable();
    }
}

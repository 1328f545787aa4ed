using System;

namespace Alsaren.miviVel.Protocol.Infrastructures.Training
{
    /// <summary>
    /// Outcome of a course request.
    /// </summary>
    public enum CourseResult
    {
        /// <summary>Success.</summary>
        Success,

        /// <summary>Fail.</summary>
        Fail,

        /// <summary>Not started.</summary>
        NotStarted,

        /// <summary>Already finished.</summary>
        AlreadyFinished,
    }
}

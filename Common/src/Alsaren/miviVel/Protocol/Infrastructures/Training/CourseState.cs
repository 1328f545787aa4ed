using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Protocol.Infrastructures.Training
{
    /// <summary>
    /// Where a live course stands.
    /// </summary>
    public enum CourseState
    {
        /// <summary>Not started.</summary>
        NotStarted,

        /// <summary>Started.</summary>
        Started,

        /// <summary>Finished.</summary>
        Finished,
    }
}

using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Protocol.Infrastructures.Training
{
    /// <summary>
    /// Outcome of starting a course.
    /// </summary>
    public class CourseStartResult
    {
        /// <summary>Result.</summary>
        public CourseResult Result { get; set; }
    }
}

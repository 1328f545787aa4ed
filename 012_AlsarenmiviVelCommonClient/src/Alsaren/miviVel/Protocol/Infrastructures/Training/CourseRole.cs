using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Protocol.Infrastructures.Training
{
    /// <summary>
    /// The account's role in a course.
    /// </summary>
    public enum CourseRole
    {
        /// <summary>Teacher.</summary>
        Teacher,

        /// <summary>Student.</summary>
        Student,

        /// <summary>Guest.</summary>
        Guest,
    }
}

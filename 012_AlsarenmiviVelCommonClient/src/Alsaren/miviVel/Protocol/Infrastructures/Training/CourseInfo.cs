using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Protocol.Infrastructures.Training
{
    /// <summary>
    /// A live course.
    /// </summary>
    public class CourseInfo
    {
        /// <summary>Id.</summary>
        public string Id { get; set; }

        /// <summary>Name.</summary>
        public string Name { get; set; }

        /// <summary>State.</summary>
        public CourseState State { get; set; }

        /// <summary>My course role.</summary>
        public CourseRole MyCourseRole { get; set; }
    }
}

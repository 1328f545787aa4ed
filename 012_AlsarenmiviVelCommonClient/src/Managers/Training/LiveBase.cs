using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Managers.Training
{
    /// <summary>
    /// A live video session (of a course, a chat or a meeting).
    /// </summary>
    public class LiveBase
    {
        /// <summary>Id.</summary>
        public string Id { get; set; }

        /// <summary>Name.</summary>
        public string Name { get; set; }
    }
}

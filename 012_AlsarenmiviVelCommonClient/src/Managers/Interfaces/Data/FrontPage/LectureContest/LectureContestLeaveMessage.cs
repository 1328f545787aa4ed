using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.FrontPage.LectureContest
{
    /// <summary>
    /// A message left on a lecture contest.
    /// </summary>
    public class LectureContestLeaveMessage
    {
        /// <summary>User name.</summary>
        public string UserName { get; set; }

        /// <summary>Create time.</summary>
        public DateTime CreateTime { get; set; }

        /// <summary>Content.</summary>
        public string Content { get; set; }
    }
}

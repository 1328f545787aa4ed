using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.FrontPage
{
    /// <summary>
    /// One answer of a subject.
    /// </summary>
    public class SubjectItemInfo
    {
        /// <summary>Subject id.</summary>
        public string SubjectId { get; set; }

        /// <summary>Index.</summary>
        public int Index { get; set; }

        /// <summary>The answer, starting with its letter.</summary>
        public string Content { get; set; }

        /// <summary>Whether it is a right answer.</summary>
        public bool IsAnswer { get; set; }

        /// <summary>Whether the user chose it.</summary>
        public bool IsMyAnswer { get; set; }
    }
}

using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.FrontPage
{
    /// <summary>
    /// A subject (question) of a lecture contest exam.
    /// </summary>
    public class SubjectInfo
    {
        /// <summary>Id.</summary>
        public string Id { get; set; }

        /// <summary>Index.</summary>
        public int Index { get; set; }

        /// <summary>Score.</summary>
        public double Score { get; set; }

        /// <summary>Subject.</summary>
        public string Subject { get; set; }

        /// <summary>Type.</summary>
        public SubjectType Type { get; set; }

        /// <summary>The answers to choose from.</summary>
        public List<SubjectItemInfo> Items { get; set; } = new List<SubjectItemInfo>();

        /// <summary>The subject's images and videos.</summary>
        public List<SubjectImageInfo> Images { get; set; } = new List<SubjectImageInfo>();
    }
}

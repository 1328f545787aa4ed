using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.FrontPage
{
    /// <summary>
    /// An image or video of a subject, as far as it is downloaded.
    /// </summary>
    public class SubjectImageInfo
    {
        /// <summary>Id.</summary>
        public string Id { get; set; }

        /// <summary>Subject id.</summary>
        public string SubjectId { get; set; }

        /// <summary>Token.</summary>
        public string Token { get; set; }

        /// <summary>Is video.</summary>
        public bool IsVideo { get; set; }

        /// <summary>The image (or video file).</summary>
        public SubjectImageData Data { get; set; }

        /// <summary>A video's first frame.</summary>
        public SubjectImageData FirstImageData { get; set; }
    }
}

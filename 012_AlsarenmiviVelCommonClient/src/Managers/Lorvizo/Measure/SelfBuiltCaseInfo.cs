using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Managers.Lorvizo.Measure
{
    /// <summary>
    /// An image or video of a case the user creates.
    /// </summary>
    public class SelfBuiltCaseInfo
    {
        /// <summary>Id.</summary>
        public string Id { get; set; }

        /// <summary>The AI model to run on it.</summary>
        public string AiType { get; set; }

        /// <summary>Image data.</summary>
        public object ImageData { get; set; }

        /// <summary>Is video.</summary>
        public bool IsVideo { get; set; }
    }
}

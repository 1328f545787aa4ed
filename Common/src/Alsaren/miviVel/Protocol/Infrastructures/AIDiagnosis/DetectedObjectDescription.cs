using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Protocol.Infrastructures.AIDiagnosis
{
    /// <summary>
    /// One text the AI attaches to a detected object.
    /// </summary>
    public class DetectedObjectDescription
    {
        /// <summary>Description type.</summary>
        public EnumDescriptionType DescriptionType { get; set; }

        /// <summary>The text; for a lesion, a JSON AILesionSizeInfo.</summary>
        public string Description { get; set; }
    }
}

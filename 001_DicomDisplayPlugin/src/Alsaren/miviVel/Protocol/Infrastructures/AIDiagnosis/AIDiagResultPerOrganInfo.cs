using System.Collections.Generic;

namespace Alsaren.miviVel.Protocol.Infrastructures.AIDiagnosis
{
    /// <summary>
    /// The AI result of one organ in an image.
    /// </summary>
    public class AIDiagResultPerOrganInfo
    {
        /// <summary>The objects detected in the organ.</summary>
        public List<DetectedObjectInfo> DetectedObjects { get; set; }
    }
}

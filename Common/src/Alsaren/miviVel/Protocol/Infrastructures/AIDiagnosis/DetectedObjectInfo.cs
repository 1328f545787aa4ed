using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Protocol.Infrastructures.AIDiagnosis
{
    /// <summary>
    /// One object the AI detected in a frame.
    /// </summary>
    public class DetectedObjectInfo
    {
        /// <summary>Label.</summary>
        public AILabelEnum Label { get; set; }

        /// <summary>The object's box in image pixels.</summary>
        public MivivelRectangle BondingBox { get; set; }

        /// <summary>The object's contour in image pixels.</summary>
        public List<MivivelPoint> Contor { get; set; }

        /// <summary>Descriptions.</summary>
        public List<DetectedObjectDescription> Descriptions { get; set; } = new List<DetectedObjectDescription>();
    }
}

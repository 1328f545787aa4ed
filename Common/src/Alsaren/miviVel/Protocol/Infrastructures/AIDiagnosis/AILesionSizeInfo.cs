using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Protocol.Infrastructures.AIDiagnosis
{
    /// <summary>
    /// Size of a lesion in pixels, as the AI writes it in a lesion description.
    /// </summary>
    public class AILesionSizeInfo
    {
        /// <summary>Horizontal length in pixel.</summary>
        public double HorizontalLengthInPixel { get; set; }

        /// <summary>Vertical length in pixel.</summary>
        public double VerticalLengthInPixel { get; set; }
    }
}

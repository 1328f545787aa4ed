using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Protocol.Infrastructures.AIDiagnosis
{
    /// <summary>
    /// A rectangle in image pixels.
    /// </summary>
    public class MivivelRectangle
    {
        /// <summary>Left.</summary>
        public double Left { get; set; }

        /// <summary>Top.</summary>
        public double Top { get; set; }

        /// <summary>Width.</summary>
        public double Width { get; set; }

        /// <summary>Height.</summary>
        public double Height { get; set; }

        /// <summary>Right.</summary>
        public double Right => Left + Width;

        /// <summary>Bottom.</summary>
        public double Bottom => Top + Height;
    }
}

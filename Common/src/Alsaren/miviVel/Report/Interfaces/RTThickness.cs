using System.Runtime.Serialization;

namespace Alsaren.miviVel.Report.Interfaces
{
    /// <summary>
    /// Widths of the four sides of a margin or padding, in points.
    /// </summary>
    [DataContract]
    public class RTThickness
    {
        /// <summary>
        /// All sides 0.
        /// </summary>
        public RTThickness()
        {
        }

        /// <summary>
        /// All sides the same.
        /// </summary>
        public RTThickness(double uniform) : this(uniform, uniform, uniform, uniform)
        {
        }

        /// <summary>
        /// Each side on its own.
        /// </summary>
        public RTThickness(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        /// <summary>
        /// Left side.
        /// </summary>
        [DataMember]
        public double Left { get; set; }

        /// <summary>
        /// Top side.
        /// </summary>
        [DataMember]
        public double Top { get; set; }

        /// <summary>
        /// Right side.
        /// </summary>
        [DataMember]
        public double Right { get; set; }

        /// <summary>
        /// Bottom side.
        /// </summary>
        [DataMember]
        public double Bottom { get; set; }
    }
}

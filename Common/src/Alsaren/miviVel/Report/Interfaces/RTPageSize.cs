using System;
using System.Runtime.Serialization;

namespace Alsaren.miviVel.Report.Interfaces
{
    /// <summary>
    /// Size of a page in points; A4 by default. Two sizes are equal when their sides are.
    /// </summary>
    [DataContract]
    public class RTPageSize
    {
        /// <summary>
        /// A4, 210 x 297 mm.
        /// </summary>
        public static RTPageSize A4 => new RTPageSize(210 * 72 / 25.4, 297 * 72 / 25.4);

        /// <summary>
        /// B5, 182 x 257 mm.
        /// </summary>
        public static RTPageSize B5 => new RTPageSize(182 * 72 / 25.4, 257 * 72 / 25.4);

        /// <summary>
        /// An A4 page.
        /// </summary>
        public RTPageSize() : this(210 * 72 / 25.4, 297 * 72 / 25.4)
        {
        }

        /// <summary>
        /// A page of the given size.
        /// </summary>
        public RTPageSize(double width, double height)
        {
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Width in points.
        /// </summary>
        [DataMember]
        public double Width { get; set; }

        /// <summary>
        /// Height in points.
        /// </summary>
        [DataMember]
        public double Height { get; set; }

        /// <summary>
        /// Equal when both sides are, to a hundredth of a point.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is RTPageSize other && Math.Abs(Width - other.Width) < 0.01 && Math.Abs(Height - other.Height) < 0.01;
        }

        /// <summary>
        /// Hash of the rounded sides.
        /// </summary>
        public override int GetHashCode()
        {
            return Math.Round(Width).GetHashCode() ^ Math.Round(Height).GetHashCode();
        }
    }
}

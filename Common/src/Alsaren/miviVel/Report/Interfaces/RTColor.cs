using System.Runtime.Serialization;

namespace Alsaren.miviVel.Report.Interfaces
{
    /// <summary>
    /// A colour by alpha, red, green and blue.
    /// </summary>
    [DataContract]
    public class RTColor
    {
        /// <summary>
        /// Opaque black.
        /// </summary>
        public static RTColor Black => new RTColor(255, 0, 0, 0);

        /// <summary>
        /// Opaque grey.
        /// </summary>
        public static RTColor Gray => new RTColor(255, 128, 128, 128);

        /// <summary>
        /// Opaque black.
        /// </summary>
        public RTColor() : this(255, 0, 0, 0)
        {
        }

        /// <summary>
        /// A colour from its channels.
        /// </summary>
        public RTColor(byte a, byte r, byte g, byte b)
        {
            A = a;
            R = r;
            G = g;
            B = b;
        }

        /// <summary>
        /// Alpha.
        /// </summary>
        [DataMember]
        public byte A { get; set; }

        /// <summary>
        /// Red.
        /// </summary>
        [DataMember]
        public byte R { get; set; }

        /// <summary>
        /// Green.
        /// </summary>
        [DataMember]
        public byte G { get; set; }

        /// <summary>
        /// Blue.
        /// </summary>
        [DataMember]
        public byte B { get; set; }
    }
}

using System.Runtime.Serialization;
using Alsaren.miviVel.Report.Interfaces;

namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// One side of a cell's border: style, thickness in points and colour.
    /// </summary>
    [DataContract]
    public class RTBorder
    {
        /// <summary>
        /// Line style; None draws nothing.
        /// </summary>
        [DataMember]
        public RTBorderStyle BorderStyle { get; set; }

        /// <summary>
        /// Thickness in points.
        /// </summary>
        [DataMember]
        public float Thickness { get; set; }

        /// <summary>
        /// Line colour.
        /// </summary>
        [DataMember]
        public RTColor Color { get; set; } = new RTColor();
    }
}

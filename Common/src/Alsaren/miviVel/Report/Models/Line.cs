using System.Runtime.Serialization;
using Alsaren.miviVel.Report.Interfaces;

namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// A horizontal line of a width, thickness, colour and style.
    /// </summary>
    [DataContract]
    public class Line : InlineElement
    {
        /// <summary>
        /// An element with no parent.
        /// </summary>
        public Line()
        {
        }

        /// <summary>
        /// An element held by the given parent.
        /// </summary>
        public Line(IReportElement parent) : base(parent)
        {
        }

        /// <summary>
        /// Length in points.
        /// </summary>
        [DataMember]
        public double Width { get; set; } = 100;

        /// <summary>
        /// Thickness in points.
        /// </summary>
        [DataMember]
        public double Thickness { get; set; } = 1;

        /// <summary>
        /// Line colour.
        /// </summary>
        [DataMember]
        public RTColor Stroke { get; set; } = new RTColor();

        /// <summary>
        /// Line style.
        /// </summary>
        [DataMember]
        public RTBorderStyle BorderStyle { get; set; } = RTBorderStyle.SingleLine;
    }
}

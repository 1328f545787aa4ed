using System.Runtime.Serialization;
using Alsaren.miviVel.Report.Interfaces;

namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// Images filled in from the value of its tag, laid out in columns.
    /// </summary>
    [DataContract]
    public class InputImageList : ImageGridElement
    {
        /// <summary>
        /// An element with no parent.
        /// </summary>
        public InputImageList()
        {
        }

        /// <summary>
        /// An element held by the given parent.
        /// </summary>
        public InputImageList(IReportElement parent) : base(parent)
        {
        }

        /// <summary>
        /// Width of one image in points.
        /// </summary>
        [DataMember]
        public double ImageWidth { get; set; } = 200;

        /// <summary>
        /// Height of one image in points.
        /// </summary>
        [DataMember]
        public double ImageHeight { get; set; } = 150;
    }
}

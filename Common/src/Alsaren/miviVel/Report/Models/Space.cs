using System.Runtime.Serialization;
using Alsaren.miviVel.Report.Interfaces;

namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// Blank room of a width in points.
    /// </summary>
    [DataContract]
    public class Space : InlineElement
    {
        /// <summary>
        /// An element with no parent.
        /// </summary>
        public Space()
        {
        }

        /// <summary>
        /// An element held by the given parent.
        /// </summary>
        public Space(IReportElement parent) : base(parent)
        {
        }

        /// <summary>
        /// Width in points.
        /// </summary>
        [DataMember]
        public double SpaceWidth { get; set; }
    }
}

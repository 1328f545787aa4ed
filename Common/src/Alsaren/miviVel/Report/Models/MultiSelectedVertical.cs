using System.Collections.Generic;
using System.Runtime.Serialization;
using Alsaren.miviVel.Report.Interfaces;

namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// A choice of several items shown as check boxes one under the other.
    /// </summary>
    [DataContract]
    public class MultiSelectedVertical : TextElement, IMultiSelected
    {
        /// <summary>
        /// An element with no parent.
        /// </summary>
        public MultiSelectedVertical()
        {
        }

        /// <summary>
        /// An element held by the given parent.
        /// </summary>
        public MultiSelectedVertical(IReportElement parent) : base(parent)
        {
        }

        /// <summary>
        /// The items to choose from.
        /// </summary>
        [DataMember]
        public List<string> Items { get; set; } = new List<string>();
    }
}

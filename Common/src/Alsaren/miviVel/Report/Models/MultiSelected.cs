using System.Collections.Generic;
using System.Runtime.Serialization;
using Alsaren.miviVel.Report.Interfaces;

namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// A choice of several items, shown side by side as check boxes or as the values.
    /// </summary>
    [DataContract]
    public class MultiSelected : TextElement, IMultiSelected
    {
        /// <summary>
        /// An element with no parent.
        /// </summary>
        public MultiSelected()
        {
        }

        /// <summary>
        /// An element held by the given parent.
        /// </summary>
        public MultiSelected(IReportElement parent) : base(parent)
        {
        }

        /// <summary>
        /// The items to choose from.
        /// </summary>
        [DataMember]
        public List<string> Items { get; set; } = new List<string>();

        /// <summary>
        /// How the items are shown.
        /// </summary>
        [DataMember]
        public SelectorDisplayStyle DisplayStyle { get; set; }
    }
}

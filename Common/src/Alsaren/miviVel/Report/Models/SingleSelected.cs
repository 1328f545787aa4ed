using System.Collections.Generic;
using System.Runtime.Serialization;
using Alsaren.miviVel.Report.Interfaces;

namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// A choice of one item, shown as check boxes or as its value.
    /// </summary>
    [DataContract]
    public class SingleSelected : TextElement, ISingleSelected
    {
        /// <summary>
        /// An element with no parent.
        /// </summary>
        public SingleSelected()
        {
        }

        /// <summary>
        /// An element held by the given parent.
        /// </summary>
        public SingleSelected(IReportElement parent) : base(parent)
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

using System.Runtime.Serialization;
using Alsaren.miviVel.Report.Interfaces;

namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// Base of the elements placed inside a paragraph.
    /// </summary>
    [DataContract]
    public abstract class InlineElement : ReportElement
    {
        /// <summary>
        /// Creates an element with no parent.
        /// </summary>
        protected InlineElement()
        {
        }

        /// <summary>
        /// Creates an element held by the given paragraph.
        /// </summary>
        protected InlineElement(IReportElement parent) : base(parent)
        {
        }
    }
}

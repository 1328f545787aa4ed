using System.Runtime.Serialization;
using Alsaren.miviVel.Report.Interfaces;

namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// A date filled in from its tag and written in a format.
    /// </summary>
    [DataContract]
    public class DateTimeElement : TextElement
    {
        /// <summary>
        /// An element with no parent.
        /// </summary>
        public DateTimeElement()
        {
        }

        /// <summary>
        /// An element held by the given parent.
        /// </summary>
        public DateTimeElement(IReportElement parent) : base(parent)
        {
        }

        /// <summary>
        /// The .NET format string of the date.
        /// </summary>
        [DataMember]
        public string DateTimeFormat { get; set; } = "yyyy-MM-dd";

        /// <summary>
        /// Whether the date is filled in only, not typed.
        /// </summary>
        [DataMember]
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// Whether the date is taken at the time the report is made.
        /// </summary>
        [DataMember]
        public bool IsRealTime { get; set; }

        /// <summary>
        /// Whether the date picker is shown.
        /// </summary>
        [DataMember]
        public bool ShowEnabled { get; set; }
    }
}

using System.Runtime.Serialization;
using Alsaren.miviVel.Report.Interfaces;

namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// Text filled in from the value of its tag or measurement.
    /// </summary>
    [DataContract]
    public class InputText : TextElement
    {
        /// <summary>
        /// An element with no parent.
        /// </summary>
        public InputText()
        {
        }

        /// <summary>
        /// An element held by the given parent.
        /// </summary>
        public InputText(IReportElement parent) : base(parent)
        {
        }

        /// <summary>
        /// Whether the value is filled in only, not typed.
        /// </summary>
        [DataMember]
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// Whether the value may wrap onto more lines.
        /// </summary>
        [DataMember]
        public bool TextWrap { get; set; }
    }
}

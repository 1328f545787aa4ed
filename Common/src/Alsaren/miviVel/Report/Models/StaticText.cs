using System.Runtime.Serialization;
using Alsaren.miviVel.Report.Interfaces;

namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// Fixed text of the template.
    /// </summary>
    [DataContract]
    public class StaticText : TextElement, IStaticText
    {
        /// <summary>
        /// An element with no parent.
        /// </summary>
        public StaticText()
        {
        }

        /// <summary>
        /// An element held by the given parent.
        /// </summary>
        public StaticText(IReportElement parent) : base(parent)
        {
        }

        /// <summary>
        /// The text.
        /// </summary>
        [DataMember]
        public string Text { get; set; }
    }
}

using System.Runtime.Serialization;
using Alsaren.miviVel.Report.Enums;
using Alsaren.miviVel.Report.Interfaces;

namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// The page number field (with the total when asked).
    /// </summary>
    [DataContract]
    public class PageNumberElement : TextElement
    {
        /// <summary>
        /// An element with no parent.
        /// </summary>
        public PageNumberElement()
        {
        }

        /// <summary>
        /// An element held by the given parent.
        /// </summary>
        public PageNumberElement(IReportElement parent) : base(parent)
        {
        }

        /// <summary>
        /// What is shown.
        /// </summary>
        [DataMember]
        public PageNumberStyle PageNumberStyle { get; set; }
    }
}

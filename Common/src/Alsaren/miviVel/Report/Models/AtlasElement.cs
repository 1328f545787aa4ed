using System.Runtime.Serialization;
using Alsaren.miviVel.Report.Interfaces;

namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// Pages of images filled in from the value of its tag: rows by columns a page, a new section
    /// for each further page.
    /// </summary>
    [DataContract]
    public class AtlasElement : ImageGridElement
    {
        /// <summary>
        /// An element with no parent.
        /// </summary>
        public AtlasElement()
        {
        }

        /// <summary>
        /// An element held by the given parent.
        /// </summary>
        public AtlasElement(IReportElement parent) : base(parent)
        {
        }

        /// <summary>
        /// Rows a page.
        /// </summary>
        [DataMember]
        public int Row { get; set; } = 2;
    }
}

using System.Runtime.Serialization;
using Alsaren.miviVel.Report.Interfaces;

namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// A grid shown as a Word table.
    /// </summary>
    [DataContract]
    public class RTTable : RTGrid
    {
        /// <summary>
        /// Whether the report leaves the table out when it has no data.
        /// </summary>
        [DataMember]
        public bool AutoHide { get; set; }

        /// <summary>
        /// An empty table with no parent.
        /// </summary>
        public RTTable()
        {
        }

        /// <summary>
        /// An empty table held by the given body.
        /// </summary>
        public RTTable(IReportElement parent) : base(parent)
        {
        }

        /// <summary>
        /// Whether a row may break across pages.
        /// </summary>
        [DataMember]
        public bool AllowBreakAcrossPages { get; set; } = true;
    }
}

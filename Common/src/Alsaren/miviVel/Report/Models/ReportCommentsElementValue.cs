using System.Collections.Generic;
using System.Linq;

namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// The comment entries of a report, each with its own format.
    /// </summary>
    public class ReportCommentsElementValue : ElementValue<List<CommentTextElementValue>>
    {
        /// <summary>
        /// The given entries.
        /// </summary>
        public ReportCommentsElementValue(IEnumerable<CommentTextElementValue> value)
        {
            Value = value.ToList();
        }

        /// <summary>
        /// The entries' texts, one a line.
        /// </summary>
        public override object GetValue()
        {
            return string.Join("\n", Value.Select(v => v.Value));
        }
    }
}

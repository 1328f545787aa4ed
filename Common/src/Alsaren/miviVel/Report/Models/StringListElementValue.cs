using System.Collections.Generic;
using System.Linq;

namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// A list of texts, such as the items chosen in a multiple choice.
    /// </summary>
    public class StringListElementValue : ElementValue<List<TextElementValue>>
    {
        /// <summary>
        /// The given texts.
        /// </summary>
        public StringListElementValue(IEnumerable<TextElementValue> value)
        {
            Value = value.ToList();
        }

        /// <summary>
        /// The texts joined with ";".
        /// </summary>
        public override object GetValue()
        {
            return string.Join(";", Value.Select(v => v.Value));
        }
    }
}

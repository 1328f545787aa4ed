/*
 * Turns sections into line-based setting text: a "[Name]" line per section, followed by one
 * "Name=Kind:Value" line per parameter, where the kind prefix comes from the value's runtime type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Alsaren.IUS.Common.Setting.ConfigModel.Serializable.Interface;

namespace Alsaren.IUS.Common.Setting.ConfigHelper
{
    /// <summary>
    /// Writes sections in the text form that <see cref="ParameterParse"/> reads.
    /// </summary>
    public class FormatSerializableParameter
    {
        /// <summary>
        /// The setting text of the sections.
        /// </summary>
        public string WriteSectionsFormat(IEnumerable<ISerializableParameterSection> sections)
        {
            var builder = new StringBuilder();
            foreach (var section in sections)
            {
                // Lines end with the platform newline; the parser splits on both "\r\n" and "\n",
                // so either form reads back.
                builder.Append('[').Append(section.Name).Append(']').AppendLine();
                foreach (var parameter in section.Parameters)
                {
                    builder.Append(parameter.Name).Append('=').Append(FormatValue(parameter.Value)).AppendLine();
                }
            }
            return builder.ToString();
        }

        private static string FormatValue(object value)
        {
            switch (value)
            {
                case bool b:
                    // A bool prints as True or False, which bool.Parse reads back.
                    return "Bool:" + b;
                case int i:
                    return "Int:" + i.ToString(CultureInfo.InvariantCulture);
                case long l:
                    return "Long:" + l.ToString(CultureInfo.InvariantCulture);
                case string s:
                    return "String:" + s;
                case SerializableEnumString e:
                    // Value b with choices a, b and c gives "EnumString:b|a,b,c".
                    return "EnumString:" + e.Value + "|" + string.Join(",", e.Source);
                case SerializableRange<int> r:
                    // Invariant formatting keeps the digits plain for the invariant-culture
                    // parser: value 5 in 1..10 gives "RangeInt:5|1,10".
                    return FormattableString.Invariant($"RangeInt:{r.Value}|{r.MinValue},{r.MaxValue}");
                case SerializableRange<long> r:
                    return FormattableString.Invariant($"RangeLong:{r.Value}|{r.MinValue},{r.MaxValue}");
                default:
                    // A null value or an unlisted type stops the whole write; for null the type
                    // name in the message is empty.
                    throw new FormatException($"Unknown setting value {value?.GetType().Name}");
            }
        }
    }
}

/*
 * Reads the text line by line and keeps the section opened most recently, adding each parameter
 * line to it. The kind word and the text after the colon go to ParseValue, which builds a bool,
 * int, long or string, or one of the enum-string and range shapes. A line that can't be placed
 * throws FormatException with its one-based line number.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Alsaren.IUS.Common.Setting.ConfigModel.Serializable.Interface;

namespace Alsaren.IUS.Common.Setting.ConfigHelper
{
    /// <summary>
    /// Reads setting text: "[Section]" lines open a section, "Name=Kind:Value" lines add a
    /// parameter, where Kind is Bool, Int, Long, String, EnumString ("value|a,b,c"), RangeInt or
    /// RangeLong ("value|min,max"); lines starting with '#' and blank lines are skipped.
    /// </summary>
    public class ParameterParse
    {
        /// <summary>
        /// Parses the sections of a setting text.
        /// </summary>
        public IEnumerable<ISerializableParameterSection> Parse(string content)
        {
            var sections = new List<ISerializableParameterSection>();
            SerializableParameterSection current = null;
            // Splitting on "\r\n" before "\n" keeps Windows line endings from leaving a stray
            // carriage return; null text gives no sections.
            var lines = (content ?? string.Empty).Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
            for (var i = 0; i < lines.Length; i++)
            {
                var line = lines[i].Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    // "[ Net ]" opens section "Net"; a repeated name adds a second section rather
                    // than reusing the first.
                    current = new SerializableParameterSection { Name = line.Substring(1, line.Length - 2).Trim() };
                    sections.Add(current);
                    continue;
                }
                var equal = line.IndexOf('=');
                // The kind ends at the first colon after the equals sign, so "Url=String:host:80"
                // gives name "Url", kind "String" and text "host:80".
                var colon = equal < 0 ? -1 : line.IndexOf(':', equal);
                // A parameter line before any section header, with an empty name, or with no colon
                // after the equals sign is rejected.
                if (current == null || equal <= 0 || colon < 0)
                {
                    throw new FormatException($"Setting line {i + 1} is not valid: {line}");
                }
                current.Parameters.Add(new SerializableParameter
                {
                    Name = line.Substring(0, equal).Trim(),
                    Value = ParseValue(line.Substring(equal + 1, colon - equal - 1).Trim(), line.Substring(colon + 1).Trim()),
                });
            }
            return sections;
        }

        private static object ParseValue(string kind, string text)
        {
            // Only the first bar splits, so "5|1,10" gives parts "5" and "1,10", and extra "1" and
            // "10".
            var parts = text.Split(new[] { '|' }, 2);
            var extra = parts.Length > 1 ? parts[1].Split(',').Select(v => v.Trim()).ToList() : new List<string>();
            switch (kind)
            {
                case "Bool":
                    return bool.Parse(text);
                case "Int":
                    return int.Parse(text, CultureInfo.InvariantCulture);
                case "Long":
                    return long.Parse(text, CultureInfo.InvariantCulture);
                case "String":
                    return text;
                case "EnumString":
                    return new SerializableEnumString { Value = parts[0], Source = extra };
                case "RangeInt":
                    // A range needs a bar and two comma-separated bounds; without a bar, extra is
                    // empty and extra[0] throws ArgumentOutOfRangeException.
                    return new SerializableRange<int>
                    {
                        Value = int.Parse(parts[0], CultureInfo.InvariantCulture),
                        MinValue = int.Parse(extra[0], CultureInfo.InvariantCulture),
                        MaxValue = int.Parse(extra[1], CultureInfo.InvariantCulture),
                    };
                case "RangeLong":
                    return new SerializableRange<long>
                    {
                        Value = long.Parse(parts[0], CultureInfo.InvariantCulture),
                        MinValue = long.Parse(extra[0], CultureInfo.InvariantCulture),
                        MaxValue = long.Parse(extra[1], CultureInfo.InvariantCulture),
                    };
                default:
                    // Kind words are matched case-sensitively, so "int" ends up here.
                    throw new FormatException($"Unknown setting kind {kind}");
            }
        }
    }
}

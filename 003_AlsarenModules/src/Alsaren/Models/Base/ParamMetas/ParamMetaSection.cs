using System.Collections.Generic;
using System.Linq;

namespace Alsaren.Models.Base.ParamMetas
{
    /// <summary>
    /// One <c>[section]</c> of a parameter file and the parameters under it.
    /// </summary>
    public class ParamMetaSection
    {
        /// <summary>Makes an empty section.</summary>
        public ParamMetaSection(string name)
        {
            Name = name;
            Params = new List<ParameterMeta>();
        }

        /// <summary>The section's name.</summary>
        public string Name { get; private set; }

        /// <summary>The parameters, in file order.</summary>
        public List<ParameterMeta> Params { get; private set; }

        /// <summary>
        /// The meta a meta text describes: a bracketed list of quoted values, such as
        /// <c>["a" "b"]</c>, gives an <see cref="EnumMeta"/>; any other text a plain meta holding it.
        /// </summary>
        public static ParameterMeta CreateMeta(string metaText, string name)
        {
            var text = (metaText ?? string.Empty).Trim();
            if (text.StartsWith("[") && text.EndsWith("]"))
            {
                var values = System.Text.RegularExpressions.Regex.Matches(text, "\"([^\"]*)\"")
                    .Cast<System.Text.RegularExpressions.Match>().Select(m => m.Groups[1].Value).ToArray();
                return new EnumMeta(name, values);
            }
            return new ParameterMeta(name, text);
        }
    }
}

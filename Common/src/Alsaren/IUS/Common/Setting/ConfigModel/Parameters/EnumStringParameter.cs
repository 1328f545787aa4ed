using System.Collections.Generic;

namespace Alsaren.IUS.Common.Setting.ConfigModel.Parameters
{
    /// <summary>
    /// A string parameter whose value is one of a list of options.
    /// </summary>
    public class EnumStringParameter : Parameter<string>
    {
        /// <summary>The options the value is chosen from.</summary>
        public IList<string> Source { get; set; } = new List<string>();
    }
}

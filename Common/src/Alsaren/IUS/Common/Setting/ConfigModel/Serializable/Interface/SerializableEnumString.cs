using System.Collections.Generic;

namespace Alsaren.IUS.Common.Setting.ConfigModel.Serializable.Interface
{
    /// <summary>
    /// The written value of an option parameter: the value and its options.
    /// </summary>
    public class SerializableEnumString
    {
        /// <summary>The chosen option.</summary>
        public string Value { get; set; }

        /// <summary>The options.</summary>
        public List<string> Source { get; set; } = new List<string>();
    }
}

using System.Collections.Generic;

namespace Alsaren.IUS.Common.Setting.ConfigModel.Serializable.Interface
{
    /// <summary>
    /// A named section of parameters as read from or written to a setting file.
    /// </summary>
    public interface ISerializableParameterSection
    {
        /// <summary>The section's name.</summary>
        string Name { get; set; }

        /// <summary>The section's parameters.</summary>
        List<ISerializableParameter> Parameters { get; }
    }
}

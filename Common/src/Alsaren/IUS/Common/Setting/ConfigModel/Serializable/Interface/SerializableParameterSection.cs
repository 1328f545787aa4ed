using System.Collections.Generic;

namespace Alsaren.IUS.Common.Setting.ConfigModel.Serializable.Interface
{
    /// <summary>
    /// A section of a setting file.
    /// </summary>
    public class SerializableParameterSection : ISerializableParameterSection
    {
        /// <inheritdoc />
        public string Name { get; set; }

        /// <inheritdoc />
        public List<ISerializableParameter> Parameters { get; } = new List<ISerializableParameter>();
    }
}

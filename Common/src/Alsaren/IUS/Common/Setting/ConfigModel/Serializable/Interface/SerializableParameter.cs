namespace Alsaren.IUS.Common.Setting.ConfigModel.Serializable.Interface
{
    /// <summary>
    /// A parameter as written in a setting file.
    /// </summary>
    public class SerializableParameter : ISerializableParameter
    {
        /// <inheritdoc />
        public string Name { get; set; }

        /// <inheritdoc />
        public object Value { get; set; }
    }
}

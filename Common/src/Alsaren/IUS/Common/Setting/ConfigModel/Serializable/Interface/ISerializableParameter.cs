namespace Alsaren.IUS.Common.Setting.ConfigModel.Serializable.Interface
{
    /// <summary>
    /// A parameter as written in a setting file: a name and a value whose type tells the kind
    /// (bool, int, long, string, <see cref="SerializableEnumString"/> or a
    /// <see cref="SerializableRange{T}"/>).
    /// </summary>
    public interface ISerializableParameter
    {
        /// <summary>The parameter's name.</summary>
        string Name { get; set; }

        /// <summary>The parameter's value.</summary>
        object Value { get; set; }
    }
}

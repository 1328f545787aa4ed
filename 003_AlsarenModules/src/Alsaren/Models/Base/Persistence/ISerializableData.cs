namespace Alsaren.Models.Base.Persistence
{
    /// <summary>
    /// Data saved to XML by <see cref="SerializeHelper"/>: its type declares static
    /// <c>ToXml(ISerializableData, XmlDocument)</c> and <c>ToObject(object, XmlElement)</c>, and
    /// <see cref="TypeName"/> tags the element so that the right type reads it back.
    /// </summary>
    public interface ISerializableData
    {
        /// <summary>The tag written in the element's TypeName attribute.</summary>
        string TypeName { get; }
    }
}

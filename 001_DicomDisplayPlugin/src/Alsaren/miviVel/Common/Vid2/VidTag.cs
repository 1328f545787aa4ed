namespace Alsaren.miviVel.Common.Vid2
{
    /// <summary>
    /// A DICOM tag: group and element as four hex digits each, e.g. 0028,0030 (pixel spacing).
    /// </summary>
    public class VidTag
    {
        /// <summary>
        /// A tag.
        /// </summary>
        public VidTag(string group, string element)
        {
            Group = group;
            Element = element;
        }

        /// <summary>The group, e.g. "0028".</summary>
        public string Group { get; }

        /// <summary>The element, e.g. "0030".</summary>
        public string Element { get; }
    }
}

using System.Collections.Generic;
using System.IO;

namespace Alsaren.miviVel.Common.Vid2
{
    /// <summary>
    /// An exam's tags (pixel spacing, physical deltas and units ...).
    /// Byte layout: int32 count, then per tag its group, element and value as length-prefixed
    /// UTF-8 strings (<see cref="BinaryWriter.Write(string)"/>).
    /// </summary>
    public class VidExtendedData
    {
        /// <summary>
        /// Tags with their values.
        /// </summary>
        public VidExtendedData(Dictionary<VidTag, IVidValue> data)
        {
            Data = data;
        }

        /// <summary>The tags and their values.</summary>
        public Dictionary<VidTag, IVidValue> Data { get; }

        /// <summary>
        /// Reads the tags from their bytes; null for null or empty bytes.
        /// </summary>
        public static VidExtendedData FromBytes(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
            {
                return null;
            }
            var data = new Dictionary<VidTag, IVidValue>();
            using (var reader = new BinaryReader(new MemoryStream(bytes)))
            {
                for (var count = reader.ReadInt32(); count > 0; count--)
                {
                    var tag = new VidTag(reader.ReadString(), reader.ReadString());
                    data[tag] = new VidStringValue(reader.ReadString());
                }
            }
            return new VidExtendedData(data);
        }
    }
}

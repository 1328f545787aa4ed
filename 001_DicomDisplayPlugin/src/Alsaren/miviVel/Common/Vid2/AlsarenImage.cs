using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alsaren.miviVel.Common.Vid2.Visuals;

namespace Alsaren.miviVel.Common.Vid2
{
    /// <summary>
    /// One frame of a Vid2 exam: its index, size, visuals and encoded image (PNG, JPEG ...).
    /// Byte layout (little-endian): int32 index, int32 width, int32 height, int32 visual count,
    /// one indicator byte per visual, int32 image length, the image bytes.
    /// </summary>
    public class AlsarenImage
    {
        /// <summary>
        /// A frame.
        /// </summary>
        public AlsarenImage(int index, int width, int height, byte[] imageData, IEnumerable<AlsarenVisual> visuals)
        {
            Index = index;
            Width = width;
            Height = height;
            ImageData = imageData;
            Visuals = visuals.ToList();
        }

        /// <summary>The frame's index in its exam.</summary>
        public int Index { get; }

        /// <summary>Width in pixels.</summary>
        public int Width { get; }

        /// <summary>Height in pixels.</summary>
        public int Height { get; }

        /// <summary>The encoded image.</summary>
        public byte[] ImageData { get; }

        /// <summary>The frame's visuals.</summary>
        public IReadOnlyList<AlsarenVisual> Visuals { get; }

        /// <summary>
        /// Reads a frame from its bytes; null for null bytes.
        /// </summary>
        public static AlsarenImage FromBytes(byte[] bytes)
        {
            if (bytes == null)
            {
                return null;
            }
            using (var reader = new BinaryReader(new MemoryStream(bytes)))
            {
                var index = reader.ReadInt32();
                var width = reader.ReadInt32();
                var height = reader.ReadInt32();
                var visuals = new List<AlsarenVisual>();
                for (var count = reader.ReadInt32(); count > 0; count--)
                {
                    visuals.Add(new AlsarenVisual((AlsarenVisualIndicator)reader.ReadByte()));
                }
                var imageData = reader.ReadBytes(reader.ReadInt32());
                return new AlsarenImage(index, width, height, imageData, visuals);
            }
        }
    }
}

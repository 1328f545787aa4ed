using System.Collections.Generic;
using System.IO;

namespace Alsaren.IUS.Common.IO
{
    /// <summary>
    /// Binary data held in several parts, for data too large for one block.
    /// </summary>
    public class CompositBuffer : DataBuffer
    {
        /// <summary>
        /// Holds the given parts in order.
        /// </summary>
        public CompositBuffer(IEnumerable<DataBuffer> buffers)
        {
            Buffers = new List<DataBuffer>(buffers);
        }

        /// <summary>
        /// The parts, in order.
        /// </summary>
        public IList<DataBuffer> Buffers { get; }

        /// <inheritdoc />
        public override long Size
        {
            get
            {
                long size = 0;
                foreach (var buffer in Buffers)
                {
                    size += buffer.Size;
                }
                return size;
            }
        }

        /// <inheritdoc />
        public override byte[] GetBytes()
        {
            using (var ms = new MemoryStream())
            {
                foreach (var buffer in Buffers)
                {
                    var bytes = buffer.GetBytes();
                    ms.Write(bytes, 0, bytes.Length);
                }
                return ms.ToArray();
            }
        }
    }
}

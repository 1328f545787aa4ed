namespace Alsaren.IUS.Common.IO
{
    /// <summary>
    /// A block of bytes handed between parts (image data, file data).
    /// </summary>
    public class ByteBuffer
    {
        private readonly byte[] _bytes;

        /// <summary>
        /// Wraps the given bytes.
        /// </summary>
        public ByteBuffer(byte[] bytes)
        {
            _bytes = bytes ?? new byte[0];
        }

        /// <summary>
        /// The bytes held.
        /// </summary>
        public byte[] GetBytes()
        {
            return _bytes;
        }
    }
}

namespace Alsaren.IUS.Common.IO
{
    /// <summary>
    /// Binary data held in one array.
    /// </summary>
    public class ByteBuffer : DataBuffer
    {
        private readonly byte[] _bytes;

        /// <summary>
        /// Wraps <paramref name="bytes"/> (not copied).
        /// </summary>
        public ByteBuffer(byte[] bytes)
        {
            _bytes = bytes ?? new byte[0];
        }

        /// <inheritdoc />
        public override long Size => _bytes.Length;

        /// <inheritdoc />
        public override byte[] GetBytes()
        {
            return _bytes;
        }
    }
}

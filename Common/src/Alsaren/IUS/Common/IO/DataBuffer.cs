namespace Alsaren.IUS.Common.IO
{
    /// <summary>
    /// A block of binary data carried in a message field.
    /// </summary>
    public abstract class DataBuffer
    {
        /// <summary>
        /// The number of bytes held.
        /// </summary>
        public abstract long Size { get; }

        /// <summary>
        /// All the bytes held, in order.
        /// </summary>
        public abstract byte[] GetBytes();
    }
}

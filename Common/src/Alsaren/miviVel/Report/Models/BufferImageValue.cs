namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// An image given as its encoded bytes.
    /// </summary>
    public class BufferImageValue : ElementValue<byte[]>, IImageElementValue
    {
        /// <summary>
        /// The given bytes.
        /// </summary>
        public BufferImageValue(byte[] value)
        {
            Value = value;
        }
    }
}

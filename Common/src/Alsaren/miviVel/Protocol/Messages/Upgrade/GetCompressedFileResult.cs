using Alsaren.IUS.Common.IO;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Upgrade
{
    /// <summary>
    /// One release file, zipped.
    /// </summary>
    public class GetCompressedFileResult : Message
    {
        /// <summary>
        /// The zip: a ByteBuffer, or a CompositBuffer when large.
        /// </summary>
        public DataBuffer CompressedFileData { get; set; }

        /// <summary>
        /// The message as a <see cref="GetCompressedFileResult"/>, or null when it is another kind.
        /// </summary>
        public static GetCompressedFileResult Convert(Message message)
        {
            return message as GetCompressedFileResult;
        }
    }
}

using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Upgrade
{
    /// <summary>
    /// Asks for one release file, zipped.
    /// </summary>
    public class GetCompressedFileRequest : Message
    {
        /// <summary>
        /// The upgrade address, a slash, the file's path under the release and .zip.
        /// </summary>
        public string CompressedFilePath { get; set; }
    }
}

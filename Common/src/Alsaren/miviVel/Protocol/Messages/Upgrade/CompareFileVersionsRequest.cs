using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Upgrade
{
    /// <summary>
    /// Sends the client's file list to compare with the release.
    /// </summary>
    public class CompareFileVersionsRequest : Message
    {
        /// <summary>
        /// The client's FileList.json content.
        /// </summary>
        public string CompareRequestData { get; set; }
    }
}

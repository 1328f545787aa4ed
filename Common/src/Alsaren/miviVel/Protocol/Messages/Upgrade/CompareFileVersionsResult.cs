using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Upgrade
{
    /// <summary>
    /// The files to add or remove to match the release.
    /// </summary>
    public class CompareFileVersionsResult : Message
    {
        /// <summary>
        /// JSON of path to UpgradeFileInfo, each typed Add or Remove.
        /// </summary>
        public string CompareResultData { get; set; }

        /// <summary>
        /// The message as a <see cref="CompareFileVersionsResult"/>, or null when it is another kind.
        /// </summary>
        public static CompareFileVersionsResult Convert(Message message)
        {
            return message as CompareFileVersionsResult;
        }
    }
}

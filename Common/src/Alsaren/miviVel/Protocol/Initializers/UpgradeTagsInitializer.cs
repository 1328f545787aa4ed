/*
 * Registers the upgrade messages with MessageTags, one generic Register call per type, each
 * request listed beside its matching result.
 */
using Alsaren.IUS.Common.Network.Transfer;
using Alsaren.miviVel.Protocol.Messages.Upgrade;

namespace Alsaren.miviVel.Protocol.Initializers
{
    /// <summary>
    /// Registers the upgrade messages' tags.
    /// </summary>
    public static class UpgradeTagsInitializer
    {
        /// <summary>
        /// Registers the six upgrade messages.
        /// </summary>
        public static void Initialize()
        {
            // Types are listed by hand rather than found by reflection as in
            // ClientTagsInitializer, so a new upgrade message needs its own call here.
            MessageTags.Register<GetUpgradeUrlRequest>();
            MessageTags.Register<GetUpgradeUrlResult>();
            MessageTags.Register<CompareFileVersionsRequest>();
            MessageTags.Register<CompareFileVersionsResult>();
            MessageTags.Register<GetCompressedFileRequest>();
            MessageTags.Register<GetCompressedFileResult>();
        }
    }
}

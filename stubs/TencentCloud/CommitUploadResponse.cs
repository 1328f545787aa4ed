// Stand-in for the TencentCloud SDK (not served here): only the members the video uploader calls.
namespace TencentCloud.Vod.V20180717.Models
{
    /// <summary>
    /// The stored media.
    /// </summary>
    public class CommitUploadResponse
    {
        /// <summary>The media's address.</summary>
        public string MediaUrl { get; set; }

        /// <summary>The media's id.</summary>
        public string FileId { get; set; }
    }
}

// Stand-in for the TencentCloud SDK (not served here): only the members the video uploader calls.
namespace TencentCloud.Vod.V20180717.Models
{
    /// <summary>
    /// Asks for an upload session for one media file.
    /// </summary>
    public class ApplyUploadRequest
    {
        /// <summary>The extension without its dot, e.g. "mp4".</summary>
        public string MediaType { get; set; }

        /// <summary>The file name.</summary>
        public string MediaName { get; set; }
    }
}

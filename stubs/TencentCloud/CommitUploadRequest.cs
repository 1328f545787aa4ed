// Stand-in for the TencentCloud SDK (not served here): only the members the video uploader calls.
namespace TencentCloud.Vod.V20180717.Models
{
    /// <summary>
    /// Ends an upload session.
    /// </summary>
    public class CommitUploadRequest
    {
        /// <summary>The key ApplyUpload handed out.</summary>
        public string VodSessionKey { get; set; }
    }
}

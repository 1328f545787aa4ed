// Stand-in for the TencentCloud SDK (not served here): only the members the video uploader calls.
namespace TencentCloud.Common
{
    /// <summary>
    /// An API key pair.
    /// </summary>
    public class Credential
    {
        /// <summary>The key id.</summary>
        public string SecretId { get; set; }

        /// <summary>The key secret.</summary>
        public string SecretKey { get; set; }
    }
}

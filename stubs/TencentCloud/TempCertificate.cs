// Stand-in for the TencentCloud SDK (not served here): only the members the video uploader calls.
namespace TencentCloud.Vod.V20180717.Models
{
    /// <summary>
    /// A temporary object storage key.
    /// </summary>
    public class TempCertificate
    {
        /// <summary>The key id.</summary>
        public string SecretId { get; set; }

        /// <summary>The key secret.</summary>
        public string SecretKey { get; set; }

        /// <summary>The session token.</summary>
        public string Token { get; set; }

        /// <summary>When the key expires, in Unix seconds.</summary>
        public ulong? ExpiredTime { get; set; }
    }
}

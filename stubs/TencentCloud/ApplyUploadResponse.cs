// Stand-in for the TencentCloud SDK (not served here): only the members the video uploader calls.
namespace TencentCloud.Vod.V20180717.Models
{
    /// <summary>
    /// An upload session: where to put the file in object storage and the key to commit it with.
    /// </summary>
    public class ApplyUploadResponse
    {
        /// <summary>The bucket, "name-appid".</summary>
        public string StorageBucket { get; set; }

        /// <summary>The bucket's region.</summary>
        public string StorageRegion { get; set; }

        /// <summary>The key CommitUpload takes.</summary>
        public string VodSessionKey { get; set; }

        /// <summary>The object key the file goes to.</summary>
        public string MediaStoragePath { get; set; }

        /// <summary>The temporary key for the object storage upload.</summary>
        public TempCertificate TempCertificate { get; set; }
    }
}

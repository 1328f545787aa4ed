// Stand-in for the COS XML SDK (not served here): only the members the video uploader calls.
namespace COSXML.Model.Object
{
    /// <summary>
    /// Drops a multipart upload.
    /// </summary>
    public class AbortMultipartUploadRequest
    {
        /// <summary>The bucket.</summary>
        public string Bucket { get; }

        /// <summary>The object key.</summary>
        public string Key { get; }

        /// <summary>The upload id.</summary>
        public string UploadId { get; }

        /// <summary>
        /// Creates the request.
        /// </summary>
        public AbortMultipartUploadRequest(string bucket, string key, string uploadId)
        {
            Bucket = bucket;
            Key = key;
            UploadId = uploadId;
        }
    }
}

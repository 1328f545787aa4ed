// Stand-in for the COS XML SDK (not served here): only the members the video uploader calls.
namespace COSXML.Model.Object
{
    /// <summary>
    /// Starts a multipart upload.
    /// </summary>
    public class InitMultipartUploadRequest
    {
        /// <summary>The bucket.</summary>
        public string Bucket { get; }

        /// <summary>The object key.</summary>
        public string Key { get; }

        /// <summary>
        /// Creates the request.
        /// </summary>
        public InitMultipartUploadRequest(string bucket, string key)
        {
            Bucket = bucket;
            Key = key;

        }
    }
}

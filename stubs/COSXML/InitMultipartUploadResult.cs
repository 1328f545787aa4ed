// Stand-in for the COS XML SDK (not served here): only the members the video uploader calls.
namespace COSXML.Model.Object
{
    /// <summary>
    /// The answer to a multipart start.
    /// </summary>
    public class InitMultipartUploadResult
    {
        /// <summary>The new upload.</summary>
        public COSXML.Model.Tag.InitiateMultipartUpload initMultipartUpload;
    }
}

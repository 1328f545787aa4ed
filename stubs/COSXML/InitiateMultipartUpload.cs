// Stand-in for the COS XML SDK (not served here): only the members the video uploader calls.
namespace COSXML.Model.Tag
{
    /// <summary>
    /// The answer to a multipart start.
    /// </summary>
    public class InitiateMultipartUpload
    {
        /// <summary>The new upload id.</summary>
        public string uploadId;
    }
}

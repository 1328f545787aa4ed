// Stand-in for the COS XML SDK (not served here): only the members the video uploader calls.
namespace COSXML.Model.Object
{
    /// <summary>
    /// A stored part.
    /// </summary>
    public class UploadPartResult
    {
        /// <summary>The part's ETag.</summary>
        public string eTag;
    }
}

// Stand-in for the COS XML SDK (not served here): only the members the video uploader calls.
namespace COSXML.Model.Object
{
    /// <summary>
    /// A dropped upload.
    /// </summary>
    public class AbortMultipartUploadResult
    {

    }
}

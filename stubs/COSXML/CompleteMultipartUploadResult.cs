// Stand-in for the COS XML SDK (not served here): only the members the video uploader calls.
namespace COSXML.Model.Object
{
    /// <summary>
    /// A joined object.
    /// </summary>
    public class CompleteMultipartUploadResult
    {

    }
}

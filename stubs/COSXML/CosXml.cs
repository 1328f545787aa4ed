// Stand-in for the COS XML SDK (not served here): only the members the video uploader calls.
using COSXML.Model.Object;

namespace COSXML
{
    /// <summary>
    /// The multipart upload calls.
    /// </summary>
    public interface CosXml
    {
        /// <summary>Starts a multipart upload.</summary>
        InitMultipartUploadResult InitMultipartUpload(InitMultipartUploadRequest request);

        /// <summary>Stores one part.</summary>
        UploadPartResult UploadPart(UploadPartRequest request);

        /// <summary>Joins the parts into the object.</summary>
        CompleteMultipartUploadResult CompleteMultiUpload(CompleteMultipartUploadRequest request);

        /// <summary>Drops the parts.</summary>
        AbortMultipartUploadResult AbortMultiUpload(AbortMultipartUploadRequest request);
    }
}

// Stand-in for the COS XML SDK (not served here): only the members the video uploader calls.
namespace COSXML.Model.Object
{
    /// <summary>
    /// Stores one part, read from a file.
    /// </summary>
    public class UploadPartRequest
    {
        /// <summary>The bucket.</summary>
        public string Bucket { get; }

        /// <summary>The object key.</summary>
        public string Key { get; }

        /// <summary>The 1-based part number.</summary>
        public int PartNumber { get; }

        /// <summary>The upload id.</summary>
        public string UploadId { get; }

        /// <summary>The file the part is read from.</summary>
        public string SrcPath { get; }

        /// <summary>Where in the file the part starts.</summary>
        public long FileOffset { get; }

        /// <summary>The part's length; the last part may be shorter.</summary>
        public long SendLength { get; }

        /// <summary>
        /// Creates the request.
        /// </summary>
        public UploadPartRequest(string bucket, string key, int partNumber, string uploadId, string srcPath, long fileOffset, long sendLength)
        {
            Bucket = bucket;
            Key = key;
            PartNumber = partNumber;
            UploadId = uploadId;
            SrcPath = srcPath;
            FileOffset = fileOffset;
            SendLength = sendLength;
        }
    }
}

// Stand-in for the COS XML SDK (not served here): only the members the video uploader calls.
using System.Collections.Generic;

namespace COSXML.Model.Object
{
    /// <summary>
    /// Joins the listed parts into the object.
    /// </summary>
    public class CompleteMultipartUploadRequest
    {
        /// <summary>The bucket.</summary>
        public string Bucket { get; }

        /// <summary>The object key.</summary>
        public string Key { get; }

        /// <summary>The upload id.</summary>
        public string UploadId { get; }

        /// <summary>The parts, by number, with their ETags.</summary>
        public Dictionary<int, string> PartNumberAndETags { get; } = new Dictionary<int, string>();

        /// <summary>
        /// Creates the request.
        /// </summary>
        public CompleteMultipartUploadRequest(string bucket, string key, string uploadId)
        {
            Bucket = bucket;
            Key = key;
            UploadId = uploadId;
        }

        /// <summary>Lists several parts.</summary>
        public void SetPartNumberAndETag(Dictionary<int, string> partNumberAndETags)
        {
            foreach (var part in partNumberAndETags)
            {
                PartNumberAndETags[part.Key] = part.Value;
            }
        }

        /// <summary>Lists one part.</summary>
        public void SetPartNumberAndETag(int partNumber, string eTag)
        {
            PartNumberAndETags[partNumber] = eTag;
        }
    }
}

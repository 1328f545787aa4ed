// Stand-in for the COS XML SDK's client (not served here): objects are files under a local folder
// (environment variable MIVIVEL_CLOUD_FOLDER, else "mivivel-cloud" in the temp folder), as
// <folder>/<bucket>/<key>; the parts of an open upload wait in <folder>/<bucket>/.parts/<uploadId>/.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Alsaren.IUS.Common.IO;
using COSXML.Auth;
using COSXML.CosException;
using COSXML.Model.Object;
using COSXML.Model.Tag;

namespace COSXML
{
    /// <summary>
    /// Stores multipart uploads in the local folder.
    /// </summary>
    public class CosXmlServer : CosXml
    {
        /// <summary>
        /// A client with its settings and key.
        /// </summary>
        public CosXmlServer(CosXmlConfig config, DefaultSessionQCloudCredentialProvider credentialProvider)
        {
        }

        /// <summary>
        /// Opens a new upload id.
        /// </summary>
        public InitMultipartUploadResult InitMultipartUpload(InitMultipartUploadRequest request)
        {
            var uploadId = Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(PartsFolder(request.Bucket, uploadId));
            return new InitMultipartUploadResult { initMultipartUpload = new InitiateMultipartUpload { uploadId = uploadId } };
        }

        /// <summary>
        /// Copies the part's bytes from the source file; the ETag is their MD5.
        /// </summary>
        public UploadPartResult UploadPart(UploadPartRequest request)
        {
            var folder = PartsFolder(request.Bucket, request.UploadId);
            if (!Directory.Exists(folder))
            {
                throw new CosServerException("NoSuchUpload: " + request.UploadId);
            }
            var bytes = new FileBuffer(request.SrcPath).ReadBytes(request.FileOffset, request.SendLength);
            File.WriteAllBytes(Path.Combine(folder, request.PartNumber.ToString()), bytes);
            return new UploadPartResult { eTag = ETag(bytes) };
        }

        /// <summary>
        /// Joins the listed parts in part-number order; a missing part or a wrong ETag fails.
        /// </summary>
        public CompleteMultipartUploadResult CompleteMultiUpload(CompleteMultipartUploadRequest request)
        {
            var folder = PartsFolder(request.Bucket, request.UploadId);
            var target = Path.Combine(Root, request.Bucket, request.Key.TrimStart('/'));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            using (var output = new FileStream(target, FileMode.Create, FileAccess.Write))
            {
                foreach (var part in request.PartNumberAndETags.OrderBy(p => p.Key))
                {
                    var partFile = Path.Combine(folder, part.Key.ToString());
                    var bytes = File.Exists(partFile) ? File.ReadAllBytes(partFile) : null;
                    if (bytes == null || ETag(bytes) != part.Value)
                    {
                        output.Close();
                        File.Delete(target);
                        throw new CosServerException("InvalidPart: " + part.Key);
                    }
                    output.Write(bytes, 0, bytes.Length);
                }
            }
            Directory.Delete(folder, true);
            return new CompleteMultipartUploadResult();
        }

        /// <summary>
        /// Drops the parts of an upload.
        /// </summary>
        public AbortMultipartUploadResult AbortMultiUpload(AbortMultipartUploadRequest request)
        {
            var folder = PartsFolder(request.Bucket, request.UploadId);
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
            return new AbortMultipartUploadResult();
        }

        private static string Root =>
            Environment.GetEnvironmentVariable("MIVIVEL_CLOUD_FOLDER")
            ?? Path.Combine(Path.GetTempPath(), "mivivel-cloud");

        private static string PartsFolder(string bucket, string uploadId)
        {
            return Path.Combine(Root, bucket, ".parts", uploadId);
        }

        private static string ETag(byte[] bytes)
        {
            using (var md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(bytes)).Replace("-", "").ToLowerInvariant();
            }
        }
    }
}

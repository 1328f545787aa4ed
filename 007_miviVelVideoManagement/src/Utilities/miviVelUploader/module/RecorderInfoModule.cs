/*
 * Snapshot of an upload's resume state. CustomCloudClient fills it after each chunk with the
 * server offset, the bytes left and the vid. It leaves Bucket and xNosToken empty and Context
 * null, and does not set FinishParts.
 */
using System.Collections.Generic;

namespace miviVel.Video.Management.Utilities.miviVelUploader.module
{
    public class RecorderInfoModule
    {
        public string FilePath { get; set; }
        public string FileName { get; set; }
        public string Title { get; set; }
        public string Bucket { get; set; }
        public string UploadHost { get; set; }
        public string ObjectName { get; set; }
        public long Offset { get; set; }
        public string Context { get; set; }
        public long RemainderSize { get; set; }
        public string xNosToken { get; set; }
        public string Vid { get; set; }

        public Dictionary<int, string> FinishParts { get; set; }
    }
}

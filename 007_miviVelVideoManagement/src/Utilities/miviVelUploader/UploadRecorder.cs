using System;
using System.IO;
using miviVel.Video.Management.Utilities.miviVelUploader.module;
using Newtonsoft.Json;

namespace miviVel.Video.Management.Utilities.miviVelUploader
{
    /// <summary>
    /// Keeps one upload's progress in a JSON record file (named by the uploaders
    /// <c>&lt;md5(path)&gt;.txt</c>), so an interrupted upload can resume.
    /// </summary>
    public class UploadRecorder
    {
        /// <summary>
        /// The record file.
        /// </summary>
        public string RecordFilePath { get; }

        /// <summary>
        /// True when a record from an earlier run existed when this recorder was made.
        /// </summary>
        public bool uploadAgain { get; }

        /// <summary>
        /// Opens the recorder of one record file.
        /// </summary>
        public UploadRecorder(string recordFilePath)
        {
            RecordFilePath = recordFilePath;
            uploadAgain = GetRecorderInfo(recordFilePath) != null;
        }

        /// <summary>
        /// Writes the record, replacing the earlier one.
        /// </summary>
        public void saveRecorderInfo(RecorderInfoModule recorderInfo)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(RecordFilePath)));
            File.WriteAllText(RecordFilePath, JsonConvert.SerializeObject(recorderInfo));
        }

        /// <summary>
        /// The saved record, or a new empty one when none can be read.
        /// </summary>
        public RecorderInfoModule getRecorderInfo()
        {
            var info = GetRecorderInfo(RecordFilePath) ?? new RecorderInfoModule();
            info.FinishParts = info.FinishParts ?? new System.Collections.Generic.Dictionary<int, string>();
            return info;
        }

        /// <summary>
        /// Removes the record, so the upload is not resumed.
        /// </summary>
        public void deleteRecorder()
        {
            if (File.Exists(RecordFilePath))
            {
                File.Delete(RecordFilePath);
            }
        }

        /// <summary>
        /// Reads a record file; null when it is missing or not a record.
        /// </summary>
        public static RecorderInfoModule GetRecorderInfo(string recordFilePath)
        {
            try
            {
                return File.Exists(recordFilePath)
                    ? JsonConvert.DeserializeObject<RecorderInfoModule>(File.ReadAllText(recordFilePath))
                    : null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}

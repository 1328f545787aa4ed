/*
 * An in-memory IDisplayPluginExamImage built from raw bytes and two ids. The constructor stores
 * examDataId as Id. FileExtension is left unset until assigned.
 */
using DisplayPlugin.Managers.Interfaces.Data;

namespace DicomDisplayPlugin.Common.Interfaces
{
    public class LocalExamImage : IDisplayPluginExamImage
    {
        #region IDisplayPluginExamImage
        public string Id { get; set; }
        /// <summary>
        /// This property is get-only, so the constructor is the only place that can set it.
        /// </summary>
        public string ExamRecordId { get;}
        public byte[] ImageBytes { get; set; }
        public string FileExtension { get ; set; }
        #endregion IDisplayPluginExamImage
        public LocalExamImage(byte[] imageBytes,string examRecordId,string examDataId)
        {
            ImageBytes = imageBytes;
            ExamRecordId = examRecordId;
            Id = examDataId;
        }
    }
}

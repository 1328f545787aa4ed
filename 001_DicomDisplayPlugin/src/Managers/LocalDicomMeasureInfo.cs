/*
 * Holds one exam record's measuring scale: an id, the exam record id, and the X and Y physical
 * ratios.
 */
using DisplayPlugin.Managers.Interfaces.Data;

namespace DicomDisplayPlugin.Managers
{
    public class LocalDicomMeasureInfo : ILocalDisplayPluginMeasureInfo
    {
        public string Id { get; set; }
        
        /// <summary>
        /// 物理tangleX与deltaX的比值
        /// </summary>
        public double PhysicalDeltaX { get; set; }

        /// <summary>
        /// 物理tangleY与deltaY的比值
        /// </summary>
        public double PhysicalDeltaY { get; set; }

        public string ExamRecordId { get; set; }

        /// <summary>
        /// Leaves both ids null and both ratios at 0.
        /// </summary>
        public LocalDicomMeasureInfo() { }
        
        public LocalDicomMeasureInfo(string id, string examRecordId, double physicalDeltaX, double physicalDeltaY)
        {
            Id = id;
            ExamRecordId = examRecordId;
            PhysicalDeltaX = physicalDeltaX;
            PhysicalDeltaY = physicalDeltaY;
        }
    }
}

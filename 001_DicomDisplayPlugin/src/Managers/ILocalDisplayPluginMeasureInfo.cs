using DisplayPlugin.Managers.Interfaces.Data;

namespace DicomDisplayPlugin.Managers
{
    /// <summary>
    /// An exam's saved calibration, kept in the host's local database.
    /// </summary>
    public interface ILocalDisplayPluginMeasureInfo : ILocalDbVIdStorage
    {
        /// <summary>The exam record's id.</summary>
        string ExamRecordId { get; set; }

        /// <summary>Millimetres per pixel along X.</summary>
        double PhysicalDeltaX { get; set; }

        /// <summary>Millimetres per pixel along Y.</summary>
        double PhysicalDeltaY { get; set; }
    }
}

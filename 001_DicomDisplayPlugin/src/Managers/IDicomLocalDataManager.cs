using DisplayPlugin.Managers.Interfaces;

namespace DicomDisplayPlugin.Managers
{
    /// <summary>
    /// The plug-in's local data store: the host's store, plus the plug-in's own setting files.
    /// </summary>
    public interface IDicomLocalDataManager : IVidLocalDataManager
    {
    }
}

using DisplayPlugin.Managers.Interfaces.Data;

namespace DicomDisplayPlugin.Common.Interfaces
{
    /// <summary>
    /// A settings file's content, kept in a file by the plug-in.
    /// </summary>
    public interface ISetting : IVidFileStorage
    {
    }
}

using DisplayPlugin.Managers.Interfaces.Data;

namespace DisplayPlugin.Managers.Interfaces
{
    /// <summary>
    /// The host's store of images saved from an exam.
    /// </summary>
    public interface IDisplayPluginLocalExamImageManager
    {
        /// <summary>
        /// Stores an image of an exam.
        /// </summary>
        void Store(IDisplayPluginExamImage examImage);
    }
}

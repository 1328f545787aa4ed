using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces
{
    /// <summary>
    /// The carotid 3D files of exam data.
    /// </summary>
    public interface ICarotidManager
    {
        /// <summary>Downloads the surface and model files of the exam data.</summary>
        void DownloadFiles(ExamData examData, string surfaceFileToken, string mdlFileToken);
    }
}

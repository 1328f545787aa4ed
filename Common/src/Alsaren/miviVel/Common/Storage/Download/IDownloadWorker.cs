namespace Alsaren.miviVel.Common.Storage.Download
{
    /// <summary>
    /// A downloaded file.
    /// </summary>
    public interface IDownloadWorker
    {
        /// <summary>The file's bytes.</summary>
        byte[] GetBytes();
    }
}

/*
 * Exposes a double-valued download progress event and a parameterless AutoPlay event.
 */
using System;

namespace DicomDisplayPlugin.Common.Interfaces
{
    public interface IDownloadProgressManager
    {
        event EventHandler<DownloadProgressValueEventArgs> DownLoadProgressChanged;

        event EventHandler AutoPlay;
    }
}

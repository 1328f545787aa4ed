using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data
{
    /// <summary>
    /// How far an exam data's download is.
    /// </summary>
    public enum DownloadState
    {
        /// <summary>Not downloaded.</summary>
        NotDownloaded,

        /// <summary>Downloading.</summary>
        Downloading,

        /// <summary>Downloaded.</summary>
        Downloaded,

        /// <summary>Download failed.</summary>
        DownloadFailed,
    }
}

using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.AfterSales.Enum
{
    /// <summary>
    /// Outcome of a printer driver upload.
    /// </summary>
    public enum UploadPrinterDriveResult
    {
        /// <summary>Successful.</summary>
        Successful,

        /// <summary>Duplicated name.</summary>
        DuplicatedName,

        /// <summary>Duplicated printer models.</summary>
        DuplicatedPrinterModels,

        /// <summary>Upload file failed.</summary>
        UploadFileFailed,

        /// <summary>Upload failed.</summary>
        UploadFailed,

        /// <summary>Upload cancelled.</summary>
        UploadCancelled,
    }
}

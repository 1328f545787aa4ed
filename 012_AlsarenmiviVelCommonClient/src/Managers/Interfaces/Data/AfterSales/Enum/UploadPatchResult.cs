using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.AfterSales.Enum
{
    /// <summary>
    /// Outcome of a patch upload.
    /// </summary>
    public enum UploadPatchResult
    {
        /// <summary>Successful.</summary>
        Successful,

        /// <summary>Duplicated name.</summary>
        DuplicatedName,

        /// <summary>Upload file failed.</summary>
        UploadFileFailed,

        /// <summary>Upload patch failed.</summary>
        UploadPatchFailed,
    }
}

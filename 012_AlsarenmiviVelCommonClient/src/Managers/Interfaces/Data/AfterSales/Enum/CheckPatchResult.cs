using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.AfterSales.Enum
{
    /// <summary>
    /// Whether a patch can be fetched for a terminal.
    /// </summary>
    public enum CheckPatchResult
    {
        /// <summary>Ok.</summary>
        OK,

        /// <summary>File not exist.</summary>
        FileNotExist,

        /// <summary>Fail.</summary>
        Fail,
    }
}

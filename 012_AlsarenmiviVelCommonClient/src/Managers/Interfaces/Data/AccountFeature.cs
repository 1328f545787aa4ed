using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data
{
    /// <summary>
    /// Features an account may have.
    /// </summary>
    public enum AccountFeature
    {
        /// <summary>Super user.</summary>
        SuperUser,

        /// <summary>Quality control.</summary>
        QualityControl,

        /// <summary>Report auditor.</summary>
        ReportAuditor,
    }
}

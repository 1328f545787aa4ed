using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Managers.miviVelClient
{
    /// <summary>
    /// Where a report is kept.
    /// </summary>
    public enum ReportType
    {
        /// <summary>Local report.</summary>
        LocalReport,

        /// <summary>Remote report.</summary>
        RemoteReport,
    }
}

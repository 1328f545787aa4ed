using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.RemoteDiagnosis.Interfaces
{
    /// <summary>
    /// The user's role on the remote diagnosis page.
    /// </summary>
    public enum Role
    {
        /// <summary>Doctor.</summary>
        Doctor,

        /// <summary>Expert.</summary>
        Expert,

        /// <summary>Admin.</summary>
        Admin,

        /// <summary>Report editor.</summary>
        ReportEditor,
    }
}

using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.Community
{
    /// <summary>
    /// What happened to a terminal's live view.
    /// </summary>
    public enum RefreshStatus
    {
        /// <summary>Success.</summary>
        Success,

        /// <summary>Start living.</summary>
        StartLiving,

        /// <summary>Image timeout during living.</summary>
        ImageTimeoutDuringLiving,

        /// <summary>Terminal is offline.</summary>
        TerminalIsOffline,

        /// <summary>Failed.</summary>
        Failed,
    }
}

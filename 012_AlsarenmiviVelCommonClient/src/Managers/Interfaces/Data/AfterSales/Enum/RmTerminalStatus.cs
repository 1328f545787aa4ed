using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.AfterSales.Enum
{
    /// <summary>
    /// Outcome of an after-sales request to terminals.
    /// </summary>
    public enum RmTerminalStatus
    {
        /// <summary>Success.</summary>
        Success,

        /// <summary>Unknown error.</summary>
        UnknownError,

        /// <summary>No terminals provider.</summary>
        NoTerminalsProvider,

        /// <summary>Get user by request failed.</summary>
        GetUserByRequestFailed,

        /// <summary>Have not ready terminal.</summary>
        HaveNotReadyTerminal,

        /// <summary>Terminal busy.</summary>
        TerminalBusy,
    }
}

/*
 * Event data for the answer to a remote maintenance query: the terminal id, the result content, a
 * failure flag and the action type, all fixed at construction through get-only properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Alsaren.miviVel.Protocol.Messages.Client.AfterSales;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.AfterSales.Enum;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.AfterSales
{
    /// <summary>
    /// A remote maintenance query's result arrived.
    /// </summary>
    public class RemoteMaintenanceResultUpdateArgs : EventArgs
    {
        /// <summary>Creates the arguments.</summary>
        public RemoteMaintenanceResultUpdateArgs(string terminalId, string content, bool failed, string actionType)
        {
            TerminalId = terminalId;
            Content = content;
            Failed = failed;
            // Kept as free text rather than an enum, so handlers tell result kinds apart by
            // comparing this string.
            ActionType = actionType;
        }

        /// <summary>Terminal id.</summary>
        public string TerminalId { get; }

        /// <summary>Content.</summary>
        public string Content { get; }

        /// <summary>Failed.</summary>
        public bool Failed { get; }

        /// <summary>Action type.</summary>
        public string ActionType { get; }
    }
}

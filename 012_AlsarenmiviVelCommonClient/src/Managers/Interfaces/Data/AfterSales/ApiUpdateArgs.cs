/*
 * Carries the outcome of one terminal's API call or settings request as event arguments: the
 * terminal id, the content text and a failure flag. All three are set once in the constructor and
 * are read-only afterward.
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
    /// A terminal's API call or settings content arrived.
    /// </summary>
    public class ApiUpdateArgs : EventArgs
    {
        /// <summary>Creates the arguments.</summary>
        public ApiUpdateArgs(string terminalId, string content, bool failed)
        {
            TerminalId = terminalId;
            Content = content;
            // Content and Failed are stored independently, and the constructor checks neither of
            // them.
            Failed = failed;
        }

        /// <summary>Terminal id.</summary>
        public string TerminalId { get; }

        /// <summary>Content.</summary>
        public string Content { get; }

        /// <summary>Failed.</summary>
        public bool Failed { get; }
    }
}

/*
 * Carries, as event data, which terminal's maintenance connection ended and the kind of
 * disconnect, both fixed by the constructor behind get-only properties.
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
    /// A terminal's maintenance connection ended.
    /// </summary>
    public class DisconnectArgs : EventArgs
    {
        /// <summary>Creates the arguments.</summary>
        public DisconnectArgs(string terminalId, DisconnectType type)
        {
            // Stored as given, with no check, so a null or empty id reaches handlers unchanged.
            TerminalId = terminalId;
            Type = type;
        }

        /// <summary>Terminal id.</summary>
        public string TerminalId { get; }

        /// <summary>Type.</summary>
        public DisconnectType Type { get; }
    }
}

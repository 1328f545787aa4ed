/*
 * Event data for a terminal screenshot: the terminal id, the image bytes and a failure flag, set
 * once in the constructor and read-only afterwards.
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
    /// A terminal's screenshot arrived.
    /// </summary>
    public class UpdateTerminalScreenShotArgs : EventArgs
    {
        /// <summary>Creates the arguments.</summary>
        public UpdateTerminalScreenShotArgs(string terminalId, byte[] fileData, bool failed)
        {
            TerminalId = terminalId;
            // The array reference is kept, not copied, so a later change to the caller's array
            // shows through FileData.
            FileData = fileData;
            Failed = failed;
        }

        /// <summary>Terminal id.</summary>
        public string TerminalId { get; }

        /// <summary>File data.</summary>
        public byte[] FileData { get; }

        /// <summary>Failed.</summary>
        public bool Failed { get; }
    }
}

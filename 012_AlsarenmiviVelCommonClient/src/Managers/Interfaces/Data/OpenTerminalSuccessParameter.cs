using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data
{
    /// <summary>
    /// A terminal's live view opened.
    /// </summary>
    public class OpenTerminalSuccessParameter : EventArgs
    {
        /// <summary>Terminal info.</summary>
        public TerminalInfo TerminalInfo { get; set; }

        /// <summary>Whether the view opened again after a refresh.</summary>
        public bool IsFromRefresh { get; set; }
    }
}

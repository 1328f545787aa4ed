using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data
{
    /// <summary>
    /// How a terminal's live screen is laid out.
    /// </summary>
    public enum TerminalScreenState
    {
        /// <summary>Full.</summary>
        FULL,

        /// <summary>Split.</summary>
        SPLIT,
    }
}

using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Managers.DiagnosisTerm.Args
{
    /// <summary>
    /// The terms picked for a report's description and summary.
    /// </summary>
    public class TermSelectedArgs : EventArgs
    {
        /// <summary>The terms for the description.</summary>
        public IEnumerable<string> Descriptions { get; set; } = new List<string>();

        /// <summary>The terms for the summary.</summary>
        public IEnumerable<string> Summarys { get; set; } = new List<string>();
    }
}

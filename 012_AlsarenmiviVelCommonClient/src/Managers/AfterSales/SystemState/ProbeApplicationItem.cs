using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Managers.AfterSales.SystemState
{
    /// <summary>
    /// One probe application of a terminal.
    /// </summary>
    public class ProbeApplicationItem
    {
        /// <summary>Probe.</summary>
        public string Probe { get; set; }

        /// <summary>Application.</summary>
        public string Application { get; set; }
    }
}

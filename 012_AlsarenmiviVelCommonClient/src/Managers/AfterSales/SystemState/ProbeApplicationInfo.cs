using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Managers.AfterSales.SystemState
{
    /// <summary>
    /// A terminal's probe applications, as the terminal writes them in XML.
    /// </summary>
    public class ProbeApplicationInfo
    {
        /// <summary>The applications.</summary>
        public List<ProbeApplicationItem> Applications { get; set; } = new List<ProbeApplicationItem>();
    }
}

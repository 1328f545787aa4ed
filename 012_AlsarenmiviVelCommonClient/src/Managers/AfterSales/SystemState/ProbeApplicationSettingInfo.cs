using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Managers.AfterSales.SystemState
{
    /// <summary>
    /// A terminal's probe application settings, as the terminal writes them in XML.
    /// </summary>
    public class ProbeApplicationSettingInfo
    {
        /// <summary>The settings.</summary>
        public List<ProbeApplicationItem> Settings { get; set; } = new List<ProbeApplicationItem>();
    }
}

using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.Global
{
    /// <summary>
    /// Whether the user agreed to the privacy policy on this machine.
    /// </summary>
    public class PrivacyInfo
    {
        /// <summary>Agree privacy policy.</summary>
        public bool AgreePrivacyPolicy { get; set; }
    }
}

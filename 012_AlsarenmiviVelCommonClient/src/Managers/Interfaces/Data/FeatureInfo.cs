using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data
{
    /// <summary>
    /// A feature an account may use.
    /// </summary>
    public class FeatureInfo
    {
        /// <summary>Name.</summary>
        public string Name { get; set; }
    }
}

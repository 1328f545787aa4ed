using System;
using System.Collections.Generic;
using System.Linq;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data
{
    /// <summary>
    /// Which registration service is used.
    /// </summary>
    public enum CurrentRegistCategory
    {
        /// <summary>China.</summary>
        China,

        /// <summary>International.</summary>
        International,
    }
}

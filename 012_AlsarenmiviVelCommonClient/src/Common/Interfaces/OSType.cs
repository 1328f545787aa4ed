using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Common.Interfaces
{
    /// <summary>
    /// The system the client runs on.
    /// </summary>
    public enum OSType
    {
        /// <summary>Pc.</summary>
        PC,

        /// <summary>Ios.</summary>
        IOS,

        /// <summary>Android.</summary>
        Android,
    }
}

using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Protocol.Infrastructures
{
    /// <summary>
    /// Outcome of a sign-off; UnknownError names the same value as Unknown.
    /// </summary>
    public enum LogoffStatus
    {
        /// <summary>Unknown.</summary>
        Unknown,

        /// <summary>Unknown error .</summary>
        UnknownError = Unknown,

        /// <summary>Success.</summary>
        Success,
    }
}

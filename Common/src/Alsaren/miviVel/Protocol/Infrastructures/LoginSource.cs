using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Protocol.Infrastructures
{
    /// <summary>
    /// Where a sign-in comes from.
    /// </summary>
    public enum LoginSource
    {
        /// <summary>Pc.</summary>
        PC,

        /// <summary>App.</summary>
        APP,

        /// <summary>Auto.</summary>
        Auto,

        /// <summary>Relogin.</summary>
        Relogin,

        /// <summary>Online.</summary>
        Online,

        /// <summary>Enterprise.</summary>
        Enterprise,

        /// <summary>Lorvizo.</summary>
        Lorvizo,

        /// <summary>Uimanagement.</summary>
        UIManagement,
    }
}

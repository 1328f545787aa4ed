using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.FrontPage
{
    /// <summary>
    /// Kinds of exam subject.
    /// </summary>
    public enum SubjectType
    {
        /// <summary>Single.</summary>
        Single,

        /// <summary>Multiple.</summary>
        Multiple,

        /// <summary>True or false.</summary>
        TrueOrFalse,
    }
}

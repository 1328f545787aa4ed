using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Common.Interfaces
{
    /// <summary>
    /// How dictated speech becomes text.
    /// </summary>
    public enum AudioToTextMode
    {
        /// <summary>Raw.</summary>
        Raw,

        /// <summary>Punctuated.</summary>
        Punctuated,
    }
}

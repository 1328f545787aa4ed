using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data
{
    /// <summary>
    /// The single-login demo modes.
    /// </summary>
    public enum SingleModes
    {
        /// <summary>Normal.</summary>
        Normal,

        /// <summary>Demo speaker mic.</summary>
        DemoSpeakerMic,
    }
}

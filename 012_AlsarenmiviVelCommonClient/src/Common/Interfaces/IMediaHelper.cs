using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Common.Interfaces
{
    /// <summary>
    /// Plays the client's sounds.
    /// </summary>
    public interface IMediaHelper
    {
        /// <summary>Stops the sound playing.</summary>
        void StopSound();
    }
}

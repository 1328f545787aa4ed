using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Common.Interfaces
{
    /// <summary>
    /// Dictation of text by voice.
    /// </summary>
    public interface IInteligentAudioManager
    {
        /// <summary>Stops dictating.</summary>
        void StopRecord();
    }
}

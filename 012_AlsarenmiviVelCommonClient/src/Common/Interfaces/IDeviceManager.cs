using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Common.Interfaces
{
    /// <summary>
    /// The cameras and microphones.
    /// </summary>
    public interface IDeviceManager
    {
        /// <summary>Lists the cameras again.</summary>
        void RefreshVideoDevices();

        /// <summary>Turns noise suppression on.</summary>
        void EliminateNoise();

        /// <summary>Whether the speaker is muted.</summary>
        bool GetSpeakMuteState();

        /// <summary>Whether the microphone is muted.</summary>
        bool GetMicMuteState();
    }
}

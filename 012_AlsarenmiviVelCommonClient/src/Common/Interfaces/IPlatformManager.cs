using System;
using System.Collections.Generic;
using Alsaren.miviVel.Protocol.Infrastructures;

namespace Alsaren.miviVel.Common.Client.Common.Interfaces
{
    /// <summary>
    /// What the client shell provides: UI thread, login source, folders.
    /// </summary>
    public interface IPlatformManager
    {
        /// <summary>The UI thread.</summary>
        IMainDispatcher MainDispatcher { get; }

        /// <summary>Where this client signs in from.</summary>
        LoginSource LoginSource { get; }

        /// <summary>Ends the client program.</summary>
        void ApplicationShutdown();

        /// <summary>Whether this is the carotid OEM edition.</summary>
        bool IsCarotidOem { get; }

        /// <summary>The signed-in account's local data folder.</summary>
        string AccountIdFolder { get; }

        /// <summary>Dictation by voice.</summary>
        IInteligentAudioManager InteligentAudioManager { get; }

        /// <summary>The cameras and microphones.</summary>
        IDeviceManager DeviceManager { get; }

        /// <summary>The client's sounds.</summary>
        IMediaHelper MediaHelper { get; }

        /// <summary>The system the client runs on.</summary>
        OSType OSType { get; }
    }
}

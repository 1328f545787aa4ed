using System;
using Alsaren.miviVel.Common.Client.Common.Interfaces;
using Alsaren.miviVel.Protocol.Infrastructures;

namespace Alsaren.miviVel.Common.Client.Managers
{
    /// <summary>
    /// The platform of a shell without a UI thread (a console host): work meant for the UI thread
    /// runs in place on the caller's thread; it records no speech, so there is no dictation to stop.
    /// </summary>
    public class PlatformManager : IPlatformManager, IMainDispatcher, IInteligentAudioManager
    {
        /// <summary>
        /// Creates the platform for a client signing in from the given source.
        /// </summary>
        public PlatformManager(LoginSource loginSource = LoginSource.PC)
        {
            LoginSource = loginSource;
            InteligentAudioManager = this;
        }

        /// <inheritdoc />
        public IMainDispatcher MainDispatcher => this;

        /// <inheritdoc />
        public LoginSource LoginSource { get; }

        /// <inheritdoc />
        public string AccountIdFolder { get; set; }

        /// <inheritdoc />
        public bool IsCarotidOem { get; set; }

        /// <inheritdoc />
        public IDeviceManager DeviceManager { get; set; }

        /// <inheritdoc />
        public IMediaHelper MediaHelper { get; set; }

        /// <inheritdoc />
        public OSType OSType { get; set; } = OSType.PC;

        /// <inheritdoc />
        public IInteligentAudioManager InteligentAudioManager { get; set; }

        /// <inheritdoc />
        public void StopRecord()
        {
        }

        /// <inheritdoc />
        public void ApplicationShutdown()
        {
            Environment.Exit(0);
        }

        /// <inheritdoc />
        public void Invoke(Action action)
        {
            action();
        }

        /// <inheritdoc />
        public void DoModalAction(Action action)
        {
            action();
        }

        /// <inheritdoc />
        public void DoModalAction(Action action, string busyText, Action completed)
        {
            action();
            completed?.Invoke();
        }
    }
}

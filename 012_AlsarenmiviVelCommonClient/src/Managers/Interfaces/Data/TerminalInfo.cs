using System;
using System.Collections.Generic;
using Alsaren.miviVel.Protocol.Messages.Client.LiveTalking;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data
{
    /// <summary>
    /// A terminal (scanner) of the account.
    /// </summary>
    public class TerminalInfo
    {
        /// <summary>Id.</summary>
        public string Id { get; set; }

        /// <summary>Name.</summary>
        public string Name { get; set; }

        /// <summary>Description.</summary>
        public string Description { get; set; }

        /// <summary>Model.</summary>
        public string Model { get; set; }

        /// <summary>Is virtual device.</summary>
        public bool IsVirtualDevice { get; set; }

        /// <summary>Create time.</summary>
        public DateTime CreateTime { get; set; }

        /// <summary>Camera live enabled.</summary>
        public bool CameraLiveEnabled { get; set; }

        /// <summary>Terminal live enabled.</summary>
        public bool TerminalLiveEnabled { get; set; }

        /// <summary>Terminal live protocol.</summary>
        public string TerminalLiveProtocol { get; set; }

        /// <summary>The state of the terminal's live view.</summary>
        public LiveStates State { get; set; }
    }
}

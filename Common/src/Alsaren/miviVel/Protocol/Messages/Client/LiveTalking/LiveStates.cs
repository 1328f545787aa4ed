using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.LiveTalking
{
    /// <summary>
    /// The state of a live member or request.
    /// </summary>
    public enum LiveStates
    {
        /// <summary>Ok.</summary>
        Ok,

        /// <summary>Idle.</summary>
        Idle,

        /// <summary>Busy.</summary>
        Busy,

        /// <summary>Offline.</summary>
        Offline,

        /// <summary>Offline reject.</summary>
        OfflineReject,

        /// <summary>Version low.</summary>
        VersionLow,

        /// <summary>Other no live.</summary>
        OtherNoLive,

        /// <summary>Target disconnected.</summary>
        TargetDisconnected,

        /// <summary>Terminal not connect.</summary>
        TerminalNotConnect,

        /// <summary>Terminal not open.</summary>
        TerminalNotOpen,

        /// <summary>Success.</summary>
        Success,

        /// <summary>Unknown error.</summary>
        UnknownError,

        /// <summary>Live start.</summary>
        LiveStart,

        /// <summary>In meeting.</summary>
        InMeeting,

        /// <summary>Chat start.</summary>
        ChatStart,
    }
}

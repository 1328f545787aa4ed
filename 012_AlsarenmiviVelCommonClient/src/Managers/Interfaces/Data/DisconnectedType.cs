using System;
using System.Collections.Generic;
using Alsaren.miviVel.Protocol.Messages.Client.LiveTalking;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.Community;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data
{
    /// <summary>
    /// Why a live talk ended.
    /// </summary>
    public enum DisconnectedType
    {
        /// <summary>Normal.</summary>
        Normal,

        /// <summary>No responding.</summary>
        NoResponding,

        /// <summary>Connect failed.</summary>
        ConnectFailed,

        /// <summary>Hangup.</summary>
        Hangup,

        /// <summary>Hangup by other.</summary>
        HangupByOther,
    }
}

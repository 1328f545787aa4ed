using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.LiveTalking
{
    /// <summary>
    /// How a live talk runs.
    /// </summary>
    public enum LiveTalkingMode
    {
        /// <summary>Text mode.</summary>
        TextMode,

        /// <summary>Speech talking.</summary>
        SpeechTalking,

        /// <summary>Video mode.</summary>
        VideoMode,

        /// <summary>Meeting speak.</summary>
        MeetingSpeak,

        /// <summary>Speech.</summary>
        Speech,
    }
}

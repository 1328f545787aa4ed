using System;
using System.Collections.Generic;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.Community;
using Alsaren.miviVel.Push.Configuration;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;

namespace Alsaren.miviVel.Common.Client.Managers.Community
{
    /// <summary>
    /// Video frames and states of a meeting's live videos. The live media is not rebuilt: no frame
    /// arrives here; it knows which terminal's live view is on.
    /// </summary>
    public class MeetingLiveVideoProvider : ILiveVideoProvider
    {
        /// <inheritdoc />
        public event EventHandler<VideoFrameData> LocalVideoFrameArrived;

        /// <summary>The terminal whose live view is on.</summary>
        internal TerminalInfo LivingTerminal { get; set; }

        /// <summary>Raised with each frame of the primary video.</summary>
        public event EventHandler<VideoFrameData> PrimaryVideoFrameArrived;

        /// <summary>Raised with each frame of the terminal's screen.</summary>
        public event EventHandler<VideoFrameData> TerminalImageFrameArrived;

        /// <summary>Raised with each frame of the terminal's camera.</summary>
        public event EventHandler<VideoFrameData> TerminalCameraFrameArrived;

        /// <summary>Raised when the terminal screen's live video changed state.</summary>
        public event EventHandler<LiveStatusData> TerminalLiveStatusChanged;

        /// <summary>Raised when the terminal camera's live video changed state.</summary>
        public event EventHandler<LiveStatusData> CameraLiveStatusChanged;

        /// <summary>Raised when the terminal's live view needs (or got) a refresh.</summary>
        public event EventHandler<RefreshStatus> TerminalRefreshCaseHappened;

        /// <summary>The terminal whose live view is on; null when none is.</summary>
        public TerminalInfo GetCurrentLivingTerminalInfo()
        {
            return LivingTerminal;
        }

        /// <summary>Mutes (or unmutes) a member's sound.</summary>
        public void Mute(string subscriberId, bool mute)
        {
            // The member's sound is the live media's, which is not rebuilt.
        }

        /// <summary>Switches to the next camera.</summary>
        public void SwitchCamera()
        {
            // The cameras are the live media's, which is not rebuilt.
        }
    }
}

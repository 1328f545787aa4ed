using System;
using System.Collections.Generic;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.Community;
using Alsaren.miviVel.Push.Configuration;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;

namespace Alsaren.miviVel.Common.Client.Managers.Community
{
    /// <summary>
    /// Video frames and states of a meeting's live videos.
    /// </summary>
    public abstract class MeetingLiveVideoProvider
    {
        /// <summary>Raised with each frame of the primary video.</summary>
        public abstract event EventHandler<VideoFrameData> PrimaryVideoFrameArrived;

        /// <summary>Raised with each frame of the terminal's screen.</summary>
        public abstract event EventHandler<VideoFrameData> TerminalImageFrameArrived;

        /// <summary>Raised with each frame of the terminal's camera.</summary>
        public abstract event EventHandler<VideoFrameData> TerminalCameraFrameArrived;

        /// <summary>Raised when the terminal screen's live video changed state.</summary>
        public abstract event EventHandler<LiveStatusData> TerminalLiveStatusChanged;

        /// <summary>Raised when the terminal camera's live video changed state.</summary>
        public abstract event EventHandler<LiveStatusData> CameraLiveStatusChanged;

        /// <summary>Raised when the terminal's live view needs (or got) a refresh.</summary>
        public abstract event EventHandler<RefreshStatus> TerminalRefreshCaseHappened;

        /// <summary>The terminal whose live view is on; null when none is.</summary>
        public abstract TerminalInfo GetCurrentLivingTerminalInfo();

        /// <summary>Mutes (or unmutes) a member's sound.</summary>
        public abstract void Mute(string subscriberId, bool mute);

        /// <summary>Switches to the next camera.</summary>
        public abstract void SwitchCamera();
    }
}

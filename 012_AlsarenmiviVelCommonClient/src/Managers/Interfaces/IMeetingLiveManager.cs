using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Args;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.RemoteConsultation;
using Alsaren.miviVel.Protocol.Messages.Client.Lorvizo.TerminalDatas;
using Alsaren.miviVel.Common.Client.Managers.Community;
using Alsaren.miviVel.Protocol.Messages.Client.LiveTalking;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces
{
    /// <summary>
    /// Live meetings (video consultations).
    /// </summary>
    public interface IMeetingLiveManager
    {
        /// <summary>Whether a meeting is running.</summary>
        bool IsMeeting { get; set; }

        /// <summary>The running consultation meeting.</summary>
        ConsultationInfo ConsultationInfo { get; }

        /// <summary>The side that started the meeting.</summary>
        MeetingInitiator MeetingInitiator { get; }

        /// <summary>The side invited to the meeting.</summary>
        MeetingRecipient MeetingRecipient { get; }

        /// <summary>The meeting's video frames.</summary>
        MeetingLiveVideoProvider MeetingLiveVideoProvider { get; }

        /// <summary>Raised when a terminal's live view opened.</summary>
        event EventHandler<OpenTerminalSuccessParameter> RequestOpenTerminalSucceed;

        /// <summary>Opens the terminal's live view again.</summary>
        LiveStates RetryOpenTerminal(TerminalInfo terminalInfo, bool isManuallyRetry = false);

        /// <summary>Raised when the terminal's live view closed.</summary>
        event Action TerminalClosed;

        /// <summary>Raised when the terminal's live screen layout changed.</summary>
        event EventHandler<TerminalScreenState> TerminalLiveScreenStateChanged;

        /// <summary>Leaves the meeting (ending it for all when asked).</summary>
        void ExitMeeting(bool endForAll, string memberName = "", string terminalId = "");

        /// <summary>The state of the running live talk.</summary>
        LiveStates GetCurrentLiveStatus();
    }
}

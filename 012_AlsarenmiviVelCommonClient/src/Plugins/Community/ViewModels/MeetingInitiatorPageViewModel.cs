/*
 * Carries what is needed to start a meeting from a chat table: the table, talking mode, feature
 * source, invited member ids, terminal and whether it is for an appointment. Every value is set
 * once in the constructor and exposed read-only; the class has no behaviour of its own.
 */
using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Plugins.Community.Interfaces;
using Alsaren.miviVel.Protocol.Messages.Client.LiveTalking;

namespace Alsaren.miviVel.Common.Client.Plugins.Community.ViewModels
{
    /// <summary>
    /// Starts a meeting with the chat table's members.
    /// </summary>
    public class MeetingInitiatorPageViewModel : ModalPageViewModel, IMeetingInitiatorPageViewModel
    {
        /// <summary>Creates the page.</summary>
        public MeetingInitiatorPageViewModel(LocalChatTable chatTable, LiveTalkingMode mode, FeatureSource featureSource, List<string> memberIds, string title, TerminalInfo terminalInfo, bool isAppointment)
        {
            ChatTable = chatTable;
            Mode = mode;
            FeatureSource = featureSource;
            // The list is stored by reference, not copied, so later changes the caller makes to it
            // show through MemberIds, and a null list stays null.
            MemberIds = memberIds;
            // As in the other pages, the title goes to the inherited Description.
            Description = title;
            TerminalInfo = terminalInfo;
            IsAppointment = isAppointment;
        }

        /// <summary>Chat table.</summary>
        public LocalChatTable ChatTable { get; }

        /// <summary>Mode.</summary>
        public LiveTalkingMode Mode { get; }

        /// <summary>Feature source.</summary>
        public FeatureSource FeatureSource { get; }

        /// <summary>Member ids.</summary>
        public List<string> MemberIds { get; }

        /// <summary>Terminal info.</summary>
        public TerminalInfo TerminalInfo { get; }

        /// <summary>Is appointment.</summary>
        public bool IsAppointment { get; }
    }
}

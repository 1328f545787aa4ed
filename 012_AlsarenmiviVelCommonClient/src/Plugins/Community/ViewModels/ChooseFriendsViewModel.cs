/*
 * Holds what a caller chose for a live talk (chat table, talking mode, feature source, terminal,
 * meeting flag and role) as read-only properties set once in the constructor. The page hands the
 * chosen contact back through the StartCall event. Call raises that event first and only then asks
 * to close the page, so subscribers get the contact while the page is still open.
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
    /// Chooses whom to call into a live talk.
    /// </summary>
    public class ChooseFriendsViewModel : ModalPageViewModel, IChooseFriendsViewModel
    {
        /// <summary>Creates the page.</summary>
        public ChooseFriendsViewModel(LocalChatTable chatTable, LiveTalkingMode mode, FeatureSource featureSource, TerminalInfo terminalInfo, string title, bool isMeeting, MeetingRoleType roleType)
        {
            ChatTable = chatTable;
            Mode = mode;
            FeatureSource = featureSource;
            TerminalInfo = terminalInfo;
            // The title is kept only as the inherited Description; the class has no separate title
            // property.
            Description = title;
            IsMeeting = isMeeting;
            RoleType = roleType;
        }

        /// <summary>Chat table.</summary>
        public LocalChatTable ChatTable { get; }

        /// <summary>Mode.</summary>
        public LiveTalkingMode Mode { get; }

        /// <summary>Feature source.</summary>
        public FeatureSource FeatureSource { get; }

        /// <summary>Terminal info.</summary>
        public TerminalInfo TerminalInfo { get; }

        /// <summary>Is meeting.</summary>
        public bool IsMeeting { get; }

        /// <summary>Role type.</summary>
        public MeetingRoleType RoleType { get; }

        /// <summary>Raised with the contact called.</summary>
        public event Action<UserAddressViewModel> StartCall;

        /// <summary>Calls the contact and closes.</summary>
        public void Call(UserAddressViewModel contact)
        {
            // With no subscriber, the null-conditional invoke skips the event and the contact is
            // dropped, but the page still closes.
            StartCall?.Invoke(contact);
            OnClosedRequest();
        }
    }
}

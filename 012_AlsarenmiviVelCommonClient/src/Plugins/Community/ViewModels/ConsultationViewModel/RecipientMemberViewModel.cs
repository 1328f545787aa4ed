/*
 * Specializes the chat talking member for the meeting recipient. The role is set to Recipient
 * before Init runs with the listener id. While a chat table is current, primary video frames from
 * the meeting's video provider are forwarded to OnVideoFrameReceived. The add-member command opens
 * a meeting initiator page.
 */
using System;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Managers;
using Alsaren.miviVel.Common.Client.Managers.Community;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Plugins.Lorvizo.Interfaces;
using Alsaren.miviVel.Common.Client.Plugins.Lorvizo.ViewModels;
using Alsaren.miviVel.Push.Configuration;
using Alsaren.miviVel.Common.Client.Common.Interfaces;
using Alsaren.miviVel.Protocol.Infrastructures;
using Alsaren.miviVel.Protocol.Messages.Client.LiveTalking;
using System.Windows;

namespace Alsaren.miviVel.Common.Client.Plugins.Community.ViewModels.ConsultationViewModel {
  public class RecipientMemberViewModel : ChatTalkingMemberViewModel {

    /// <summary>
    /// Virtual so that subclasses can change how recipient frames are handled; by default they take
    /// the base class path.
    /// </summary>
    protected virtual void OnRecipientVideoFrameArrived(object sender, VideoFrameData e) { OnVideoFrameReceived(sender, e); }

    public RecipientMemberViewModel(string listenerId) {
      CurrentRoleType = MeetingRoleType.Recipient;
      Init(listenerId);
    }

    protected override async void OnAddMember(object obj) {
      Logger.WriteLineInfo($"RecipientMemberViewModel OnAddMemberCommend button");
      // The page reuses the current chat table and the consultation's terminal, in meeting speak
      // mode.
      MeetingInitiatorPageViewModel meetingInitiatorPageViewModel = new MeetingInitiatorPageViewModel(_currentChatTable, LiveTalkingMode.MeetingSpeak,
        FeatureSource.MedicalTreatment, null, "", MeetingLiveManager.ConsultationInfo.TerminalInfo, false);
      await _uiManager.ShowPageAsync<IMeetingInitiatorPageViewModel>(meetingInitiatorPageViewModel);
    }

    /// <summary>
    /// Detaches before the table changes, and OnCurrentChatTableChanged attaches afterwards, so
    /// each non-null table has at most one subscription.
    /// </summary>
    protected override void OnCurrentChatTableChanging() {
      if (CurrentChatTable != null) {
        MeetingLiveManager.MeetingLiveVideoProvider.PrimaryVideoFrameArrived -= OnRecipientVideoFrameArrived;
      }
      base.OnCurrentChatTableChanging();
    }

    protected override void OnCurrentChatTableChanged() {
      if (CurrentChatTable != null) {
        MeetingLiveManager.MeetingLiveVideoProvider.PrimaryVideoFrameArrived += OnRecipientVideoFrameArrived;
      }
      base.OnCurrentChatTableChanged();
    }
  }
}

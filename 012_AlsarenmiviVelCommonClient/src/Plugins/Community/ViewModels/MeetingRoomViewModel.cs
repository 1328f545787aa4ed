/*
 * Drives the meeting or consultation room screen. It builds the member tiles, follows meeting and
 * terminal events from the live manager, and decides which video goes in the left screen. The
 * constructor gets its managers from AppManager, fills ChatMemberCollection in a fixed order and
 * subscribes seven handlers; DoDispose detaches the same seven. Accept events lead to
 * OnChatConnected, which starts the talk timer and sets _meetingLiveManager.IsMeeting. Hangup
 * events lead through OnMeetingDisconnected to CloseMeeting, which resets the UI and clears that
 * flag. Most UI-bound changes go through _platformManager.MainDispatcher, while ExitMeeting calls
 * and IsChatRoomActive run on Task.Run threads.
 */
using Alsaren.IUS.Common.Client.Enums;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Setting;
using Alsaren.IUS.Common.Utilities;
using Alsaren.miviVel.Common.Client.Common.Interfaces;
using Alsaren.miviVel.Common.Client.Managers;
using Alsaren.miviVel.Common.Client.Managers.Community;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Plugins.Report.Interfaces;
using Alsaren.miviVel.Common.Client.Plugins.Report.ViewModels;
using Alsaren.miviVel.Protocol.Infrastructures;
using Alsaren.miviVel.Protocol.Messages;
using Alsaren.miviVel.Protocol.Messages.Client.LiveTalking;
using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel;
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.miviVel.Common.Client.Plugins.Community.ViewModels.ConsultationViewModel;

namespace Alsaren.miviVel.Common.Client.Plugins.Community.ViewModels
{
    /// <summary>
    /// Uses shared room state that it does not declare here, such as ChatMemberCollection,
    /// _terminalViewModel, _selectedLive, the commands, _timer and _talkTime.
    /// </summary>
    public class MeetingRoomViewModel : AbstractRoomViewModel
    {
        /// <summary>
        /// Gives this view model ConsultationInfo, the IsMeeting flag, the video provider and
        /// ExitMeeting; the whole class reads and writes this one shared meeting state.
        /// </summary>
        private readonly IMeetingLiveManager _meetingLiveManager;
        /// <summary>
        /// Taken from _meetingLiveManager in the constructor; its accept, reject and hangup events
        /// are subscribed there and removed in DoDispose.
        /// </summary>
        private readonly MeetingInitiator _meetingInitiator;
        /// <summary>
        /// Also taken from _meetingLiveManager; it supplies the current meeting check in the
        /// constructor and the recipient-accepted and hangup events.
        /// </summary>
        private readonly MeetingRecipient _meetingRecipient;

        /// <summary>
        /// Its Account.AccountId finds the current user's own MeetingMemberInfos entry, and
        /// GetCurrentAccountDetails resolves the initiator's hospital.
        /// </summary>
        private readonly IvCloudClientManager _miviVelClientManager;

        /// <summary>
        /// IsSingleLogin and SingleMode decide whether speaker and microphone are forced to mute
        /// when a meeting connects or closes.
        /// </summary>
        private readonly IClientConfigurationManager _clientConfigurationManager;
        /// <summary>
        /// Resolved in the constructor from AppManager.
        /// </summary>
        protected readonly ISystemManager SystemManager;

        /// <summary>
        /// Raised with true when the terminal goes full screen or a terminal description loads, and
        /// with false from SetNormalScreen.
        /// </summary>
        public override event EventHandler<bool> LoadEndChanged;
        /// <summary>
        /// Raised only in appointment mode, always on a Task.Run thread: true when a chat or
        /// terminal becomes active, false from CloseLiveTalking.
        /// </summary>
        public override event EventHandler<bool> IsChatRoomActive;

        /// <summary>
        /// Selection for the left screen. In Speech mode only the terminal or null is accepted. A
        /// member tile is refused while it shows an add, add-failed or calling state. The old
        /// selection's tile is made visible again before the new one is stored.
        /// </summary>
        public IChatMemberViewModel SelectedLvie
        {
            get => _selectedLive;
            set
            {
                // Example: in Speech mode, choosing an InitiatorMemberViewModel returns here and
                // leaves the selection as it was.
                if (_liveTalkingMode == LiveTalkingMode.Speech && value != null && !(value is MeetingTerminalViewModel))
                {
                    return;
                }
                if (_selectedLive != value)
                {
                    // These three checks refuse tiles that are being added or called, so a
                    // half-joined member never takes the left screen.
                    if (value is ConsultationExpertMemberViewModel consultationExpertMemberViewModel && (consultationExpertMemberViewModel.IsCanAddMeetingMember || consultationExpertMemberViewModel.IsVisibleAddChatMembersFail || consultationExpertMemberViewModel.IsVisibleCalling))
                        return;
                    if (value is AdminMemberViewModel adminMemberViewModel && (adminMemberViewModel.IsCanAddMeetingMember || adminMemberViewModel.IsVisibleAddChatMembersFail || adminMemberViewModel.IsVisibleCalling))
                        return;
                    if (value is RecipientMemberViewModel recipientMemberViewModel && (recipientMemberViewModel.IsCanAddMeetingMember || recipientMemberViewModel.IsVisibleAddChatMembersFail || recipientMemberViewModel.IsVisibleCalling))
                        return;

                    // Runs before the assignment below, so it acts on the previous selection and
                    // puts its tile back in the list.
                    SetSelectedLiveVisibleStatus(true);
                    // Leaving the terminal for another member or for null tells the terminal its
                    // small-player position is no longer in use.
                    if (_selectedLive is MeetingTerminalViewModel preSelectedLive && (value == null || !(value is MeetingTerminalViewModel)))
                        preSelectedLive.OnSmallPlayerPositionChanged(false);

                    _selectedLive = value;
                    // The new tile stays visible only in appointment mode; otherwise it is hidden
                    // from the list, since it is now shown in the left screen.
                    if (IsAppointment && value != null)
                    {
                        SetSelectedLiveVisibleStatus(true);
                    }
                    else
                    {
                        SetSelectedLiveVisibleStatus(false);
                    }
                    // Logs the new value's type, or an empty suffix when null.
                    Logger.WriteLineInfo("SelectedLive_ current value type is " + value?.GetType().ToString());
                    OnPropertyChanged(() => SelectedLvie);
                    // For the terminal, the left screen opens only if the terminal state is
                    // LiveStart; a null TerminalInfo counts as not started.
                    if (_selectedLive is MeetingTerminalViewModel)
                        ShowLeftScreen = _selectedLive != null && _meetingLiveManager.ConsultationInfo.TerminalInfo?.State == LiveStates.LiveStart;
                    else
                    {
                        // A member tile is always hidden once selected, even after the appointment
                        // branch above made it visible.
                        if (_selectedLive != null) _selectedLive.IsVisible = false;
                        // Example: outside Speech mode, choosing a member opens the left screen
                        // and choosing null closes it; in Speech mode it stays closed.
                        if (_liveTalkingMode != LiveTalkingMode.Speech)
                            ShowLeftScreen = !(_selectedLive is null);
                        else
                            ShowLeftScreen = false;
                    }
                }
            }
        }

        /// <summary>
        /// Managers are resolved first because the terminal view model needs ConsultationInfo. The
        /// handlers are subscribed before OnChatConnected can run for a meeting that is already in
        /// progress.
        /// </summary>
        public MeetingRoomViewModel(bool isAppointment, ViewModel parentViewModel, string linstenerId) : base(isAppointment, parentViewModel)
        {
            Logger.WriteLineDebug("ChatRoomViewModel    begin");

            _clientConfigurationManager = AppManager.Instance.GetManager<IClientConfigurationManager>();
            _miviVelClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();
            _meetingLiveManager = AppManager.Instance.GetManager<IMeetingLiveManager>();
            _meetingInitiator = _meetingLiveManager.MeetingInitiator;
            _meetingRecipient = _meetingLiveManager.MeetingRecipient;

            SystemManager = AppManager.Instance.GetManager<ISystemManager>();
            // The terminal tile starts hidden; OnRequestOpenTerminalSucceed or
            // ShowAppointmentLeftView later makes it visible and selects it.
            _terminalViewModel = new MeetingTerminalViewModel(_meetingLiveManager.ConsultationInfo)
            {
                IsVisible = false
            };
            _terminalViewModel.IsAppointment = IsAppointment;
            _terminalViewModel.IsFenPing = false;
            // Account and selected record decide below whether the report button appears.
            var currentAccount = _accountManager.CurrentAccountDetail;
            var currentRecord = _remoteDiagnosisManager.SelectedConsultationRecord;
            // The report button appears for OfflineDiagnosis accounts whose hospital is the
            // record's central hospital, or for accounts with the SuperUser feature. With no
            // selected record the hospital comparison is false.
            if (currentAccount.ConsultationRoleType == ConsultationRoleType.OfflineDiagnosis
                && (currentAccount.HospitalInfo.Id == currentRecord?.CentralHospital.Id
                || currentAccount.Features.FirstOrDefault(x => x.Name == nameof(AccountFeature.SuperUser)) != null))
            {
                ReportCommand.IsVisible = true;
            }

            // Insertion order matters: index 0 is the terminal and index 1 the initiator tile,
            // which OnMute reads by index.
            ChatMemberCollection.Add(_terminalViewModel);
            ChatMemberCollection.Add(new InitiatorMemberViewModel());
            ChatMemberCollection.Add(new RecipientMemberViewModel(linstenerId));
            var doctorMemberViewModel = new ConsultationExpertMemberViewModel(linstenerId);
            ChatMemberCollection.Add(doctorMemberViewModel);
            var adminMemberViewModel = new AdminMemberViewModel(linstenerId);
            ChatMemberCollection.Add(adminMemberViewModel);
            // The current user's own member entry, matched by account id.
            var meetingMemberInfo = _meetingLiveManager.ConsultationInfo?.MeetingMemberInfos.FirstOrDefault(f => f.Id == _miviVelClientManager.Account.AccountId);
            // Experts and forwarded members only leave the consultation, so their hang-up button
            // gets the exit label.
            if ((meetingMemberInfo.RoleType == MeetingRoleType.Expert || meetingMemberInfo.RoleType == MeetingRoleType.Forward))
            {
                HangUpCommand.Description = TranslateHelper.Translate("ExitConsultation");
            }
            // The initiator's entry is resolved to account details so its hospital can be compared
            // with the current user's.
            var initiatorMemberInfo = _meetingLiveManager.ConsultationInfo?.MeetingMemberInfos.FirstOrDefault(f => f.RoleType == MeetingRoleType.Initiator);
            var initiatorMemberDetail = _miviVelClientManager.Account.GetCurrentAccountDetails(initiatorMemberInfo.Id);
            // Recording is allowed for the initiator, or for a SuperExpert from the initiator's
            // hospital who joined as Expert or Forward.
            IsCanRecord = meetingMemberInfo.RoleType == MeetingRoleType.Initiator ||  
                (_accountManager.CurrentAccountDetail.ConsultationRoleType == ConsultationRoleType.SuperExpert && initiatorMemberDetail.HospitalInfo.Id == _accountManager.CurrentAccountDetail.HospitalInfo.Id 
                && (meetingMemberInfo.RoleType == MeetingRoleType.Expert || meetingMemberInfo.RoleType == MeetingRoleType.Forward));

            // These seven subscriptions are the ones DoDispose removes; both hangup events share
            // one handler.
            _meetingLiveManager.RequestOpenTerminalSucceed += OnRequestOpenTerminalSucceed;
            _meetingLiveManager.TerminalClosed += OnTerminalClosed;
            _meetingInitiator.AcceptMeetingNotificationArrived += OnAcceptMeetingNotificationArrived;
            _meetingInitiator.RejectMeetingNotificationArrived += OnRejectMeetingNotificationArrived;
            _meetingInitiator.HangupNotificationArrived += OnHangupNotificationArrived;
            _meetingRecipient.HangupNotificationArrived += OnHangupNotificationArrived;
            _meetingRecipient.RecipientAcceptedMeetingArrived += OnRecipientAcceptedMeeting;

            // When joining a meeting that is already running, or in appointment mode, the room
            // connects at once instead of waiting for an accept event.
            if (_meetingRecipient.GetCurrentMeetingInfo() != null || IsAppointment)
            {
                OnChatConnected(_meetingLiveManager.ConsultationInfo);
            }

            // In appointment mode the terminal is shown straight away, subject to the checks in
            // ShowAppointmentLeftView.
            if (IsAppointment)
            {
                _terminalViewModel.CameraPositionChanged += OnCameraPositionChanged;
                ShowAppointmentLeftView();
            }
            Logger.WriteLineDebug("RTCChatRoomViewModel  end");
        }

        /// <summary>
        /// A full terminal screen shows the single-video command and leaves split mode. Any other
        /// state hides the command and sets IsFenPing.
        /// </summary>
        protected override void OnTerminalLiveScreenStateChanged(object sender, TerminalScreenState e)
        {
            if (e == TerminalScreenState.FULL)
            {
                ShowSingleUltrasonicVideoCommand.IsVisible = true;
                _terminalViewModel.IsFenPing = false;
                LoadEndChanged?.Invoke(null, true);
            }
            else
            {
                ShowSingleUltrasonicVideoCommand.IsVisible = false;
                _terminalViewModel.IsFenPing = true;
            }
        }

        /// <summary>
        /// Opens the report editor for the selected record. An existing report is passed only when
        /// exactly one exists; with none or several the editor gets null. Failures are only logged.
        /// </summary>
        protected override async void OnExecuteReport(object obj)    // 打开编辑报告窗口
        {
            try
            {
                var list = AppManager.Instance.GetManager<IConsultationReportManager>().ConsultationReportInfos;
                var consultationReport = list?.Count == 1 ? list.FirstOrDefault() : null;
                var viewModel = new ConsultationReportEditorPageViewModel(_remoteDiagnosisManager.SelectedConsultationRecord, consultationReport, true);
                await _uiManager.ShowPageAsync<IConsultationReportEditorPageViewModel>(viewModel, true, false);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"AppointmentExamRecodViewModel-OnExecuteReport:{ex}");
            }
        }

        /// <summary>
        /// Raised with this room as sender, unlike the full-screen path, which passes null.
        /// </summary>
        public override void OnLoadEndChanged()
        {
            LoadEndChanged?.Invoke(this, true);
        }

        /// <summary>
        /// Runs on a background thread. With no living terminal it only resets the terminal UI.
        /// Experts and forwarded members exit with their name and the terminal id. A user with no
        /// member entry exits with empty values. IsMeeting is cleared in every case except the
        /// early return.
        /// </summary>
        protected override void OnCloseTerminal(object obj)
        {
            Task.Run(() =>
            {
                var terminalInfo = _meetingLiveManager.MeetingLiveVideoProvider.GetCurrentLivingTerminalInfo();
                if (terminalInfo == null)
                {
                    OnTerminalClosed();
                    return;
                }
                var meetingMemberInfo = _meetingLiveManager.ConsultationInfo?.MeetingMemberInfos.FirstOrDefault(f => f.Id == _miviVelClientManager.Account.AccountId);

                if (meetingMemberInfo != null)
                {
                    if (meetingMemberInfo.RoleType == MeetingRoleType.Expert || meetingMemberInfo.RoleType == MeetingRoleType.Forward)
                    {
                        _meetingLiveManager.ExitMeeting(true, meetingMemberInfo.Name, terminalInfo?.Id);
                    }
                }
                else
                {
                    _meetingLiveManager.ExitMeeting(false, "", "");
                }
                _meetingLiveManager.IsMeeting = false;
            });
        }

        private void OnRejectMeetingNotificationArrived(object sender, RejectMeetingNotification e)
        {
        }

        /// <summary>
        /// A hangup from either the initiator or the recipient side is treated as HangupByOther and
        /// ends in CloseMeeting.
        /// </summary>
        private void OnHangupNotificationArrived(object sender, HangupNotification e)
        {
            OnMeetingDisconnected(sender, DisconnectedType.HangupByOther);
        }

        /// <summary>
        /// Reuses this room for a new appointment state. Unlike the constructor, it also sets the
        /// label to "EndConsultation" for roles other than Expert and Forward.
        /// </summary>
        public override void ChangeAppointmentStatus(bool isAppointment, ViewModel parentViewModel, string linstenerId = null)
        {
            var meetingMemberInfo = _meetingLiveManager.ConsultationInfo?.MeetingMemberInfos.FirstOrDefault(f => f.Id == _miviVelClientManager.Account.AccountId);
            if (meetingMemberInfo != null && (meetingMemberInfo.RoleType == MeetingRoleType.Expert || meetingMemberInfo.RoleType == MeetingRoleType.Forward))
            {
                HangUpCommand.Description = TranslateHelper.Translate("ExitConsultation");
            }
            else
            {
                HangUpCommand.Description = TranslateHelper.Translate("EndConsultation");
            }

            // Same recording rule as in the constructor, recomputed from the current
            // ConsultationInfo.
            var initiatorMemberInfo = _meetingLiveManager.ConsultationInfo?.MeetingMemberInfos.FirstOrDefault(f => f.RoleType == MeetingRoleType.Initiator);
            var initiatorMemberDetail = _miviVelClientManager.Account.GetCurrentAccountDetails(initiatorMemberInfo.Id);
            IsCanRecord = meetingMemberInfo.RoleType == MeetingRoleType.Initiator ||
                (_accountManager.CurrentAccountDetail.ConsultationRoleType == ConsultationRoleType.SuperExpert && initiatorMemberDetail.HospitalInfo.Id == _accountManager.CurrentAccountDetail.HospitalInfo.Id
                && (meetingMemberInfo.RoleType == MeetingRoleType.Expert || meetingMemberInfo.RoleType == MeetingRoleType.Forward));

            // Every member tile is re-initialised with the listener id before the appointment flag
            // changes.
            foreach (var item in ChatMemberCollection)
            {
                item.Init(linstenerId);
            }

            // IsAppointment must be set before ShowAppointmentLeftView, because the SelectedLvie
            // setter reads it to decide tile visibility.
            IsAppointment = isAppointment;
            _terminalViewModel.IsAppointment = isAppointment;
            ParentViewModel = parentViewModel;
            if (IsAppointment)
            {
                ShowAppointmentLeftView();
            }
        }

        /// <summary>
        /// Clears the room UI without exiting the meeting. The work runs on the main dispatcher
        /// because these properties are bound to the view.
        /// </summary>
        public override void CleanupChatRoomUI()
        {
            Logger.WriteLineInfo("ChatRoomViewModel:Cleanup Chat RoomUI");
            
            ClearInteractiveBoard();

            _platformManager.MainDispatcher.Invoke(() =>
            {
                foreach (var item in ChatMemberCollection)
                {
                    if (item is ChatTalkingMemberViewModel chatViewModel)
                    {
                        chatViewModel.CurrentChatTable = null;
                        chatViewModel.IsVisible = false;
                    }
                }
                // Setting null goes through the setter, which makes the previously selected tile
                // visible again before clearing the selection.
                SelectedLvie = null;
                ShowLeftScreen = false;
                _terminalViewModel.IsVisible = false;

                ClearChatTerminalInfo();
            });
        }
        /// <summary>
        /// Called when the terminal closes. It deselects the terminal only if the terminal is the
        /// current selection.
        /// </summary>
        protected override void OnTerminalClosed()
        {
            _platformManager.MainDispatcher.Invoke(() =>
            {
                ClearChatTerminalInfo();
                if (SelectedLvie is MeetingTerminalViewModel)
                {
                    SelectedLvie = null;
                    ShowLeftScreen = false;
                }
                _terminalViewModel.IsVisible = false;
                // With no meeting running, the room held only terminal video, so the whole room is
                // hidden.
                if (!_meetingLiveManager.IsMeeting)
                {
                    IsVisible = false; //如果当前只是视频无会诊，关闭终端的时候视频画面隐藏
                }
            });
        }
        /// <summary>
        /// Acts on whatever is currently selected; with no selection it does nothing.
        /// </summary>
        public override void SetSelectedLiveVisibleStatus(bool isVisible)
        {
            if (_selectedLive != null)
                _selectedLive.IsVisible = isVisible;
        }

        /// <summary>
        /// Selects and shows the terminal when it opens. A repeat success while the terminal is
        /// already selected and at LiveStart is ignored.
        /// </summary>
        private void OnRequestOpenTerminalSucceed(object sender, OpenTerminalSuccessParameter e)
        {
            _platformManager.MainDispatcher.Invoke(() =>
            {
                if (SelectedLvie == _terminalViewModel && e.TerminalInfo?.State == LiveStates.LiveStart)
                    return;
                    
                SelectedLvie = _terminalViewModel;
                // The close-terminal button appears only when the terminal was opened outside a
                // meeting; OnChatConnected hides it again.
                if (!_meetingLiveManager.IsMeeting)
                {
                    CloseTerminalCommand.IsVisible = true;
                }
                IsVisible = true;

                if (IsAppointment)
                {
                    // Fired on a background thread so listeners do not run inside the dispatcher
                    // call.
                    Task.Run(() => IsChatRoomActive?.Invoke(this, true));
                }
                if (_terminalViewModel is MeetingTerminalViewModel meetingTerminalViewModel)
                {
                    // A null description leaves the earlier text in place and raises no
                    // LoadEndChanged.
                    var terminalDescription = e.TerminalInfo.Description;
                    if (terminalDescription != null)
                    {
                        meetingTerminalViewModel.Description = terminalDescription;
                        OnLoadEndChanged();
                    }                  
                }
                ShowLeftScreen = true;
                // && binds tighter than ||. Taken with the two checks below, the tile ends visible
                // only when the camera is not in the big player and CameraLiveEnabled is true.
                // Example: a refresh with the camera disabled ends hidden.
                if (!e.IsFromRefresh || !IsCameraInBigTerminalPlayer && e.TerminalInfo.CameraLiveEnabled)
                {
                    _terminalViewModel.IsVisible = true;
                }
                if (IsCameraInBigTerminalPlayer)
                {
                    _terminalViewModel.IsVisible = false;
                }
                if (!IsCameraInBigTerminalPlayer && !e.TerminalInfo.CameraLiveEnabled && _terminalViewModel.IsVisible)
                {
                    _terminalViewModel.IsVisible = false;
                }
            });
        }

        /// <summary>
        /// Recipient side: the accepted ConsultationInfo arrives with the event.
        /// </summary>
        private void OnRecipientAcceptedMeeting(object sender, ConsultationInfo e)
        {
            OnChatConnected(e);
        }

        /// <summary>
        /// Initiator side: the notification carries no consultation, so the manager's current info
        /// is used.
        /// </summary>
        private void OnAcceptMeetingNotificationArrived(object sender, AcceptMeetingNotification e)
        {
            OnChatConnected(_meetingLiveManager.ConsultationInfo);
        }

        /// <summary>
        /// Gives the camera its position back, clears the selection and reports that the load is no
        /// longer shown.
        /// </summary>
        protected override void SetNormalScreen(object obj)
        {
            (SelectedLvie as MeetingTerminalViewModel)?.OnCameraPositionChanged(true);
            SelectedLvie = null;
            LoadEndChanged?.Invoke(this, false);
        }

        /// <summary>
        /// The disconnect type is not used; every disconnect closes the meeting the same way.
        /// </summary>
        private void OnMeetingDisconnected(object sender, DisconnectedType e)
        {
            CloseMeeting();
        }

        /// <summary>
        /// Shows the terminal for an appointment. With no consultation it does nothing.
        /// TerminalInfo must be non-null here.
        /// </summary>
        protected override void ShowAppointmentLeftView()
        {
            if (_meetingLiveManager.ConsultationInfo == null)
            {
                return;
            }

            _platformManager.MainDispatcher.Invoke(() =>
            {
                // For TerminalNotOpen, TerminalNotConnect or InMeeting, TerminalInfo is cleared
                // and a hint shown, so the terminal is never selected.
                if (_meetingLiveManager.ConsultationInfo.TerminalInfo.State == LiveStates.TerminalNotOpen)
                {
                    _meetingLiveManager.ConsultationInfo.TerminalInfo = null;
                    _uiManager.ShowHintMessage(LiveStates.TerminalNotOpen.ToString());
                    return;
                }
                if (_meetingLiveManager.ConsultationInfo.TerminalInfo.State == LiveStates.TerminalNotConnect)
                {
                    _meetingLiveManager.ConsultationInfo.TerminalInfo = null;
                    _uiManager.ShowHintMessage(LiveStates.TerminalNotConnect.ToString());
                    return;
                }
                if (_meetingLiveManager.ConsultationInfo.TerminalInfo.State == LiveStates.InMeeting)
                {
                    _meetingLiveManager.ConsultationInfo.TerminalInfo = null;
                    _uiManager.ShowHintMessage("TerminalIsLivingInOtherMeetingRoom");
                    return;
                }

                SelectedLvie = _terminalViewModel;
                ShowLeftScreen = true;
                // Example: 2 screens and an expert user puts the terminal in split mode and runs
                // the single-video command; 1 screen keeps normal mode. The command stays hidden
                // in both cases.
                var screenCount = _remoteDiagnosisManager.GetScreenCount();
                Logger.WriteLineInfo($"SelectedLive_ShowAppointmentLeftView_terminalViewModel.ScreenCount:{screenCount},_remoteDiagnosisManager.IsExpert:{_remoteDiagnosisManager.IsExpert}");
                if (screenCount > 1 && _remoteDiagnosisManager.IsExpert)
                {
                    ShowSingleUltrasonicVideoCommand.IsVisible = false;
                    _terminalViewModel.IsFenPing = true;
                    ShowSingleUltrasonicVideoCommand.Execute(null);
                }
                else
                {
                    ShowSingleUltrasonicVideoCommand.IsVisible = false;
                    _terminalViewModel.IsFenPing = false;
                }
            });
        }

        /// <summary>
        /// Connects the room to a consultation: sets mute state, hands the chat table and talking
        /// mode to each member tile, and starts the timer on the first connect. It may run more
        /// than once, from the constructor and from either accept event.
        /// </summary>
        private void OnChatConnected(ConsultationInfo e)
        {
            Logger.WriteLineInfo("ChatRoomViewModel: " + e.ChatRole.ToString() + " is joinning the room");

            // On PC, the device's real mute states are written to backing fields, so property
            // changes are raised by hand below.
            if (_platformManager.OSType == OSType.PC)
            {
                _isSpeakerMute = _platformManager.DeviceManager.GetSpeakMuteState();
                _isMicMute = _platformManager.DeviceManager.GetMicMuteState();
                // In single login the audio is forced to mute unless the mode is DemoSpeakerMic.
                if (_clientConfigurationManager.IsSingleLogin && _clientConfigurationManager.SingleMode != (int)SingleModes.DemoSpeakerMic)
                {
                    _isSpeakerMute = true;
                    _isMicMute = true;
                }
                OnPropertyChanged(() => IsSpeakerMute);
                OnPropertyChanged(() => IsMicMute);
            }
            else
            {
                IsMute = false;
            }

            var chatRecipientMemberViewModel = ChatMemberCollection.FirstOrDefault(x => x is RecipientMemberViewModel);
            _platformManager.MainDispatcher.Invoke(() =>
            {
                CloseTerminalCommand.IsVisible = false;
                LiveTalkingMode = e.LiveTalkingMode;
            });
            // Despite its name, this holds the current user's own entry; the recipient, expert and
            // admin tiles are shown only when that user's role is Initiator.
            var initiator = _meetingLiveManager.ConsultationInfo?.MeetingMemberInfos.FirstOrDefault(f => f.Id == _miviVelClientManager.Account.AccountId);
            if (chatRecipientMemberViewModel != null)
            {
                chatRecipientMemberViewModel.CurrentChatTable = e.ChatTable;
                var chatLocalMemberViewModel = chatRecipientMemberViewModel as RecipientMemberViewModel;
                chatLocalMemberViewModel.LiveTalkingMode = e.LiveTalkingMode;
                _platformManager.MainDispatcher.Invoke(() =>
                {
                    if (initiator != null && initiator.RoleType == MeetingRoleType.Initiator)
                    {
                        chatLocalMemberViewModel.IsVisible = true;
                    }
                });
            }

            // The initiator tile is shown to every role, with no role check.
            var chatRemoteMemberViewModel2 = ChatMemberCollection.FirstOrDefault(x => x is InitiatorMemberViewModel);
            if (chatRemoteMemberViewModel2 != null)
            {
                chatRemoteMemberViewModel2.CurrentChatTable = e.ChatTable;
                InitiatorMemberViewModel chatRemoteMemberViewModel = chatRemoteMemberViewModel2 as InitiatorMemberViewModel;
                chatRemoteMemberViewModel.LiveTalkingMode = e.LiveTalkingMode;
                _platformManager.MainDispatcher.Invoke(() =>
                {
                    chatRemoteMemberViewModel.IsVisible = true;
                });
            }

            var chatRemoteMemberViewModel3 = ChatMemberCollection.FirstOrDefault(x => x is ConsultationExpertMemberViewModel);
            if (chatRemoteMemberViewModel3 != null)
            {
                chatRemoteMemberViewModel3.CurrentChatTable = e.ChatTable;
                var consultationExpertMemberViewModel = chatRemoteMemberViewModel3 as ConsultationExpertMemberViewModel;
                consultationExpertMemberViewModel.LiveTalkingMode = e.LiveTalkingMode;
                _platformManager.MainDispatcher.Invoke(() =>
                {
                    if (initiator != null && initiator.RoleType == MeetingRoleType.Initiator)
                    {
                        consultationExpertMemberViewModel.IsVisible = true;
                    }
                });
            }

            var chatRemoteMemberViewModel4 = ChatMemberCollection.FirstOrDefault(x => x is AdminMemberViewModel);
            if (chatRemoteMemberViewModel4 != null)
            {
                chatRemoteMemberViewModel4.CurrentChatTable = e.ChatTable;
                var adminMemberViewModel = chatRemoteMemberViewModel4 as AdminMemberViewModel;
                adminMemberViewModel.LiveTalkingMode = e.LiveTalkingMode;
                _platformManager.MainDispatcher.Invoke(() =>
                {
                    if (initiator != null && initiator.RoleType == MeetingRoleType.Initiator)
                    {
                        adminMemberViewModel.IsVisible = true;
                    }
                });
            }

            // Lets appointment listeners know the chat is active without blocking this method.
            if (IsAppointment)
            {
                Task.Run(() => IsChatRoomActive?.Invoke(this, true));
            }

            _platformManager.MainDispatcher.Invoke(() =>
            {
                IsVisible = true;
                // The timer is reset and started only on the first connect; IsMeeting is set true
                // just below, so later calls leave the running time alone.
                if (!_meetingLiveManager.IsMeeting)
                {
                    _talkTime = new TimeSpan();
                    OnPropertyChanged(() => TalkTimeString);
                    _timer.Start();
                }
            });
            IsVisibleTalkingTool = true;
            _meetingLiveManager.IsMeeting = true;
        }
        /// <summary>
        /// Asks the terminal to restart its live view.
        /// </summary>
        protected override void OnRefresh(object obj)
        {
            (_terminalViewModel as MeetingTerminalViewModel)?.RefreshTerminalLive(true);
        }

        /// <summary>
        /// Tears down the room after a hangup. The IsMeeting guard makes a second call do nothing.
        /// The finally block runs OnIsVisible on every path inside the try, including the early
        /// return below.
        /// </summary>
        private async void CloseMeeting()
        {
            if (!_meetingLiveManager.IsMeeting)
            {
                return;
            }

            Logger.WriteLineInfo("ChatRoomViewModel:On Close");

            try
            {
                // Example: during ChatStart with the terminal and one member still visible (2
                // tiles), the room is kept and nothing is hung up.
                if (_meetingLiveManager.GetCurrentLiveStatus() == LiveStates.ChatStart)
                {
                    if (ChatMemberCollection.Where(c => c.IsVisible).Count() > 1)
                    {
                        Logger.WriteLineInfo("ChatRoomViewModel: don't do hang up since chat already disconnected");
                        return;
                    }
                }
                ClearInteractiveBoard();

                // Mirrors OnChatConnected: single login outside DemoSpeakerMic stays muted; every
                // other setup is unmuted for the next session.
                if (_clientConfigurationManager.IsSingleLogin && _clientConfigurationManager.SingleMode != (int)SingleModes.DemoSpeakerMic)
                {
                    IsSpeakerMute = true;
                    IsMicMute = true;
                }
                else
                {
                    IsSpeakerMute = false;
                    IsMicMute = false;
                }
                _platformManager.MainDispatcher.Invoke(() =>
                {
                    SelectedLvie = null;
                    _timer.Stop();
                });
                _talkTime = new TimeSpan();
                // Each tile's chat table is dropped and its friend-picker disposed before the
                // whole room and its tools are hidden.
                _platformManager.MainDispatcher.Invoke(() =>
                {
                    foreach (var item in ChatMemberCollection)
                    {
                        if (item is ChatTalkingMemberViewModel chatViewModel)
                        {
                            chatViewModel.CurrentChatTable = null;
                            chatViewModel.ChooseFriendsViewModel?.Dispose();
                        }
                        item.IsVisible = false;
                    }
                    IsVisible = false;
                    IsVisibleTalkingTool = false;
                    ClearChatTerminalInfo();
                });
                _uiManager.ShowHintMessage("ConsultationEnd");
                // Cleared before the appointment page closes, so a hangup arriving during the
                // close returns at the guard.
                _meetingLiveManager.IsMeeting = false;
                if (ParentViewModel is ChatTableAppointmentPageViewModel appointmentPageViewModel)
                {
                    await appointmentPageViewModel.CloseAsync(isTryRetreat: true);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(string.Format(@"Hangup live talking view error {0}", ex));
            }
            finally
            {
                OnIsVisible();
            }
        }

        /// <summary>
        /// Passes null so the table switch skips the confirmation dialog.
        /// </summary>
        public override void SwitchTable()
        {
            OnClose(null);
        }

        /// <summary>
        /// Ends the meeting from the local user's hang-up. A non-null argument asks for
        /// confirmation first. Only the initiator and observers send ExitMeeting(true); experts and
        /// forwarded members skip the exit call, but the UI is still reset by CloseMeeting.
        /// </summary>
        protected override async void OnClose(object obj)
        {
            Logger.WriteLineInfo("ChatRoomViewModel:On Close");

            try
            {
                if (obj != null)
                {
                    // Defaults to OK, so the code after this block proceeds unless the dialog
                    // returns something else.
                    var result = MessageBoxResult.OK;
                    _platformManager.MainDispatcher.Invoke(() =>
                    {
                        result = _uiManager.ShowMessageBox("Warning", "ChangeChatTableConfirmMsg", MessageBoxButtonEnum.OKCancel);
                    });

                    if (result != MessageBoxResult.OK)
                    {
                        return;
                    }
                }

                await Task.Run(() =>
                {
                    var currentMeetingMemberInfo = _meetingLiveManager.ConsultationInfo?.MeetingMemberInfos.FirstOrDefault(f => f.Id == _miviVelClientManager.Account.AccountId);

                    if (currentMeetingMemberInfo != null)
                    {
                        if (currentMeetingMemberInfo.RoleType == MeetingRoleType.Initiator || currentMeetingMemberInfo.RoleType == MeetingRoleType.Observer)
                        {
                            _meetingLiveManager.ExitMeeting(true);
                        }
                    }
                    else
                    {
                        _meetingLiveManager.ExitMeeting(false, "", "");
                    }
                });
                // Runs after the exit call has finished on its background thread.
                CloseMeeting();
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(string.Format(@"Hangup live talking view error {0}", ex));
            }
        }

        protected override void OnMute(object obj)
        {
            // Index 1 is the initiator tile, by the constructor's add order; its subscriber id is
            // muted or unmuted.
            var recipientMemberViewModel = ChatMemberCollection[1] as ChatRemoteMemberViewModel;
            // Toggled first, so the provider gets the new state: false becomes true and the stream
            // is muted.
            IsMute = !IsMute;
            _meetingLiveManager.MeetingLiveVideoProvider.Mute(recipientMemberViewModel.ChatSubscriberId, IsMute);
        }

        /// <summary>
        /// Casts without a null check; _terminalViewModel is created as a MeetingTerminalViewModel
        /// in the constructor.
        /// </summary>
        private void ClearChatTerminalInfo()
        {
            (_terminalViewModel as MeetingTerminalViewModel).ClearTerminalInfo();
        }

        /// <summary>
        /// Forwards straight to the video provider.
        /// </summary>
        protected override void OnSwitchCamera(object obj)
        {
            _meetingLiveManager.MeetingLiveVideoProvider.SwitchCamera();
        }

        /// <summary>
        /// Closes the live talk from outside the room. Confirmation is asked only while a meeting
        /// runs, using the speech or video wording by mode. The UI is reset here directly instead
        /// of through CloseMeeting, and the exit rules match OnClose.
        /// </summary>
        public override async Task CloseLiveTalking()
        {
            try
            {
                bool closeConfirmFlag = true;
                if (_meetingLiveManager.IsMeeting)
                {
                    var msg = _liveTalkingMode == LiveTalkingMode.Speech ? "CloseSpeechChatConfirm2" : "CloseVideoChatConfirm2";
                    var result = await _uiManager.ShowMessageBoxAsync("Warning", msg, MessageBoxButtonEnum.OKCancel);
                    closeConfirmFlag = result == MessageBoxResult.OK;
                }
                if (closeConfirmFlag)
                {
                    SelectedLvie = null;
                    _timer.Stop();
                    _talkTime = new TimeSpan();
                    IsVisible = false;
                    await Task.Run(() =>
                    {
                        if (IsAppointment)
                        {
                            // Fire-and-forget inside the background task, so the exit call does
                            // not wait for appointment listeners.
                            Task.Run(() => IsChatRoomActive?.Invoke(this, false));
                        }
                        var meetingMemberInfo = _meetingLiveManager.ConsultationInfo?.MeetingMemberInfos.FirstOrDefault(f => f.Id == _miviVelClientManager.Account.AccountId);

                        if (meetingMemberInfo != null)
                        {
                            if (meetingMemberInfo.RoleType == MeetingRoleType.Initiator || meetingMemberInfo.RoleType == MeetingRoleType.Observer)
                            {
                                _meetingLiveManager.ExitMeeting(true);
                            }
                        }
                        else
                        {
                            _meetingLiveManager.ExitMeeting(false, "", "");
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($@"Close chat live talking view error {ex}");
            }
        }

        /// <summary>
        /// Detaches the seven handlers from the constructor, then runs base disposal inside the
        /// same try; any exception is logged and not rethrown.
        /// </summary>
        protected override void DoDispose()
        {
            try
            {
                _meetingLiveManager.RequestOpenTerminalSucceed -= OnRequestOpenTerminalSucceed;
                _meetingLiveManager.TerminalClosed -= OnTerminalClosed;
                _meetingInitiator.AcceptMeetingNotificationArrived -= OnAcceptMeetingNotificationArrived;
                _meetingInitiator.RejectMeetingNotificationArrived -= OnRejectMeetingNotificationArrived;
                _meetingInitiator.HangupNotificationArrived -= OnHangupNotificationArrived;
                _meetingRecipient.HangupNotificationArrived -= OnHangupNotificationArrived;
                _meetingRecipient.RecipientAcceptedMeetingArrived -= OnRecipientAcceptedMeeting;
                base.DoDispose();
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($@"Close RTC Chat Room View Model error {ex}");
            }
        }
    }
}

/*
 * View model for one member slot of a live chat or meeting screen, tied to a single meeting role
 * held in CurrentRoleType. Init fills the slot from the consultation's member list and sets the
 * add, calling and failure flags. Assigning CurrentChatTable attaches the handlers to the chat and
 * meeting manager events, and replacing or clearing it detaches them first, so the handlers run
 * only while a table is set. Those handlers look up the member holding CurrentRoleType and update
 * the same flags, MemberStates and ChatSubscriberId. Interactive board JSON goes out when
 * MyInteractiveBoard changes and comes in through InteractiveBoardInfoArrived, filtered by
 * ChatSubscriberId. OnAddMember opens a friend chooser whose StartCall event puts the chosen user
 * into the slot.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.miviVel.Common.Client.Common.Interfaces;
using Alsaren.miviVel.Common.Client.Common.Utilities;
using Alsaren.miviVel.Common.Client.Managers;
using Alsaren.miviVel.Common.Client.Managers.Community;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.Community;
using Alsaren.miviVel.Common.Client.Plugins.Community.Interfaces;
using Alsaren.miviVel.Common.Client.Plugins.Lorvizo.Interfaces;
using Alsaren.miviVel.Push.Configuration;
using Alsaren.miviVel.Protocol.Infrastructures;
using Alsaren.miviVel.Protocol.Messages.Client.LiveTalking;
using Alsaren.IUS.Common.Setting.ConfigModel.Parameters;

namespace Alsaren.miviVel.Common.Client.Plugins.Community.ViewModels
{
    public class ChatTalkingMemberViewModel : ViewModel, IChatMemberViewModel
    {
        /// <summary>
        /// Supplies the main dispatcher, the device manager and the media helper used below; like
        /// the other managers, it is resolved once in the constructor.
        /// </summary>
        protected readonly IPlatformManager PlatformManager;
        private byte[] _defaultImageSource;
        /// <summary>
        /// Raised by OnVideoFrameReceived with the same frame it received, and this instance as the
        /// sender.
        /// </summary>
        public event EventHandler<VideoFrameData> PreviewImageReceived;
        public event EventHandler<bool> CameraPositionChanged;

        protected readonly IChatLiveManager ChatLiveManager;
        protected readonly IMeetingLiveManager MeetingLiveManager;
        protected readonly IvCloudClientManager _miviVelClientManager;
        protected IUIManager _uiManager;
        /// <summary>
        /// Holds the chooser opened by OnAddMember; each new call detaches and disposes the
        /// previous one before creating a replacement.
        /// </summary>
        public ChooseFriendsViewModel ChooseFriendsViewModel;

        private InteractiveBoardViewModel _myInteractiveBoard;

        /// <summary>
        /// Like the other notifying properties here, the setter raises PropertyChanged only when
        /// the value differs, so handlers that assign the same value repeatedly cause no extra UI
        /// updates.
        /// </summary>
        public bool IsPictureAdmin
        {
            get => _isPictureAdmin;
            set
            {
                if (_isPictureAdmin != value)
                {
                    _isPictureAdmin = value;
                    OnPropertyChanged(() => IsPictureAdmin);
                }
            }
        }

        public string AddMemberText
        {
            get => _addMemberText;
            set
            {
                if (_addMemberText != value)
                {
                    _addMemberText = value;
                    OnPropertyChanged(() => AddMemberText);
                }
            }
        }

        /// <summary>
        /// Localized text that describes why a call failed; it is shown together with
        /// IsVisibleAddChatMembersFail.
        /// </summary>
        public string MemberStates
        {
            get => _memberStates;
            set
            {
                if (_memberStates != value)
                {
                    _memberStates = value;
                    OnPropertyChanged(() => MemberStates);
                }
            }
        }

        public bool IsCanAddMeetingMember
        {
            get => _isCanAddMeetingMember;
            set
            {
                if (_isCanAddMeetingMember != value)
                {
                    _isCanAddMeetingMember = value;
                    OnPropertyChanged(() => IsCanAddMeetingMember);
                }
            }
        }

        /// <summary>
        /// Backed by _isAddMeetingMembersFail; every path that sets it to true also sets
        /// MemberStates, except the not-online handler for a state its switch does not cover.
        /// </summary>
        public bool IsVisibleAddChatMembersFail
        {
            get => _isAddMeetingMembersFail;
            set
            {
                if (_isAddMeetingMembersFail != value)
                {
                    _isAddMeetingMembersFail = value;
                    OnPropertyChanged(() => IsVisibleAddChatMembersFail);
                }
            }
        }

        public bool IsVisibleCalling
        {
            get => _isVisibleCalling;
            set
            {
                if (_isVisibleCalling != value)
                {
                    _isVisibleCalling = value;
                    OnPropertyChanged(() => IsVisibleCalling);
                }
            }
        }

        /// <summary>
        /// The setter compares array references, not contents, so assigning a fresh array with
        /// identical bytes still raises PropertyChanged.
        /// </summary>
        public  byte[] DefaultImageSource
        {
            get => _defaultImageSource;
            set
            {
                if (_defaultImageSource != value)
                {
                    _defaultImageSource = value;
                    OnPropertyChanged(() => DefaultImageSource);
                }
            }
        }

        public bool IsLive
        {
            get => _isLive;
            set
            {
                if (_isLive != value)
                {
                    _isLive = value;
                    OnPropertyChanged(()=>IsLive);
                }
            }
        }

        /// <summary>
        /// Chooses between video and text display for the slot; text mode is always paired with
        /// loading a default avatar when DefaultImageSource is null or empty.
        /// </summary>
        public LiveTalkingMode LiveTalkingMode
        {
            get => _liveTalkingMode;
            set
            {
                if (_liveTalkingMode != value)
                {
                    _liveTalkingMode = value;
                    OnPropertyChanged(()=>LiveTalkingMode);
                }
            }
        }

        /// <summary>
        /// Id of the member now occupying the slot. It is the key that filters incoming board and
        /// clear messages, and it is sent out with this user's board data.
        /// </summary>
        public string ChatSubscriberId { get; protected set; }

        public InteractiveBoardViewModel MyInteractiveBoard
        {
            get => _myInteractiveBoard;
            set
            {
                if (_myInteractiveBoard != value)
                {
                    _myInteractiveBoard = value;
                    OnPropertyChanged(() => MyInteractiveBoard);
                }
            }
        }

        /// <summary>
        /// One board per remote user, matched by UserId against the SubscriberId of incoming board
        /// messages.
        /// </summary>
        public ObservableCollection<InteractiveBoardViewModel> OtherInteractiveBoards { get; set; }

        protected LocalChatTable _currentChatTable;
        /// <summary>
        /// The change hooks run in a fixed order: OnCurrentChatTableChanging runs while the old
        /// table is still stored, so it can detach the handlers, and OnCurrentChatTableChanged runs
        /// after the new value is stored and attaches them. For example, going from table A to
        /// table B detaches once and attaches once; assigning null only detaches; assigning the
        /// same reference does nothing.
        /// </summary>
        public LocalChatTable CurrentChatTable
        {
            get => _currentChatTable;
            set
            {
                if (_currentChatTable != value)
                {
                    OnCurrentChatTableChanging();
                    _currentChatTable = value;
                    OnCurrentChatTableChanged();
                }
            }
        }

        private bool _isLive;
        private LiveTalkingMode _liveTalkingMode;
        private bool _isPictureAdmin;
        /// <summary>
        /// The role this slot represents, and the filter for every member lookup below; it is not
        /// assigned in this class, so its value comes from derived types or stays at the enum
        /// default.
        /// </summary>
        protected MeetingRoleType CurrentRoleType;
        private string _addMemberText;
        private string _memberStates;
        private bool _isCanAddMeetingMember;
        private bool _isAddMeetingMembersFail;
        private bool _isVisibleCalling;

        /// <summary>
        /// Both commands start hidden and both run OnAddMember.
        /// </summary>
        public ButtonCommand AddMemberCommand { get; }
        public ButtonCommand ContinueCallingCommand { get; }

        public bool IsAppointment { get; set; }

        public bool IsFenPing { get; set; }

        /// <summary>
        /// Requires the managers to be registered and the client account to be present, because the
        /// user's own board is created here with the current account id and empty data.
        /// </summary>
        public ChatTalkingMemberViewModel()
        {
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
            PlatformManager =
                AppManager.Instance.GetManager<IPlatformManager>();
            MeetingLiveManager =
                AppManager.Instance.GetManager<IMeetingLiveManager>();
            ChatLiveManager =
                AppManager.Instance.GetManager<IChatLiveManager>();
            _miviVelClientManager =
                AppManager.Instance.GetManager<IvCloudClientManager>();

            MyInteractiveBoard =
                new InteractiveBoardViewModel(_miviVelClientManager.Account.AccountId, string.Empty);

            OtherInteractiveBoards = new ObservableCollection<InteractiveBoardViewModel>();
            
            AddMemberCommand =
                new ButtonCommand(OnAddMember, "") { IsVisible = false };

            ContinueCallingCommand =
                new ButtonCommand(OnAddMember, "") { IsVisible = false };
        }

        /// <summary>
        /// Recomputes the slot from scratch each time it is called; listenerId is treated like the
        /// current user's own id when choosing the branch below.
        /// </summary>
        public virtual void Init(string listenerId)
        {
            // Reset first, so a slot whose role has no member stays hidden unless the current user
            // is the initiator.
            IsVisible = false;
            ChatSubscriberId = null;
            Description = null;
            // A null ConsultationInfo gives a null chatMember and falls through to the empty-slot
            // branch.
            var chatMember = MeetingLiveManager.ConsultationInfo?.MeetingMemberInfos.FirstOrDefault(
                                f => f.RoleType == CurrentRoleType);
            if (chatMember != null)
            {
                
                ChatSubscriberId = chatMember?.Id;
                Description = chatMember?.Name;
                IsVisible = true;

                // This branch handles a slot held by someone other than the listener and the
                // current user; only an initiator viewer gets the failure or calling state here.
                if (chatMember.Id != listenerId && chatMember.Id != _miviVelClientManager.Account.AccountId)
                {
                    var currentUser = MeetingLiveManager.ConsultationInfo?.MeetingMemberInfos.FirstOrDefault(
                                f => f.Id == _miviVelClientManager.Account.AccountId);
                    // Any State other than the zero value counts as a failed invite: the add
                    // button and calling indicator are hidden, the failure text is chosen below,
                    // and the method returns before the calling check.
                    if (currentUser is {RoleType: MeetingRoleType.Initiator} && chatMember.State != 0)
                    {
                        IsCanAddMeetingMember = false;
                        IsVisibleAddChatMembersFail = true;
                        IsVisibleCalling = false;
                        switch (chatMember.State)
                        {
                            case LiveStates.Busy:
                                MemberStates = TranslateHelper.Translate("OtherIsBusy");
                                break;
                            case LiveStates.Offline:
                                MemberStates = TranslateHelper.Translate("Offline");
                                break;
                            case LiveStates.OfflineReject:
                                MemberStates = TranslateHelper.Translate("RefuseToEnterMeeting");
                                break;
                            case LiveStates.VersionLow:
                                MemberStates = TranslateHelper.Translate("VersionLow");
                                break;
                            // States the switch does not name still show the failure area, but
                            // with empty text.
                            default:
                                MemberStates = "";
                                break;       
                        }
                        return;
                    }
                    // An initiator whose invitee is in the zero state sees the calling indicator;
                    // any other viewer keeps the flags as they were.
                    if (currentUser is { RoleType: MeetingRoleType.Initiator })
                    {
                        IsVisibleCalling = true;
                        Logger.WriteLineInfo($"{nameof(ChatTalkingMemberViewModel)} Init CurrentRoleType:{CurrentRoleType}");
                    }
                }
                else
                {
                    // Slot is the listener's or the current user's own; for the Pictrue role the
                    // display mode is set from the system camera setting.
                    if (chatMember.RoleType == MeetingRoleType.Pictrue)
                    {
                        SetAdminDefaultAvatar();
                    }
                    IsCanAddMeetingMember = false;
                    IsVisibleAddChatMembersFail = false;
                    IsVisibleCalling = false;
                }
            }
            else
            {
                // No member holds this role: an initiator sees an empty slot with the add button,
                // and everyone else has the slot hidden.
                var currentUser = MeetingLiveManager.ConsultationInfo?.MeetingMemberInfos.FirstOrDefault(
                    f => f.Id == _miviVelClientManager.Account.AccountId);
                if (currentUser is { RoleType: MeetingRoleType.Initiator })
                {
                    IsCanAddMeetingMember = true;
                    IsVisibleAddChatMembersFail = false;
                    IsVisibleCalling = false;
                    IsVisible = true;
                }
                else
                {
                    IsVisible = false;
                }
            }
        }

        /// <summary>
        /// Refreshes the video device list before reading the setting. Video mode is chosen
        /// whenever the "SystemCamera" value is not equal to "", and that includes a missing
        /// parameter, where the null-conditional gives null; otherwise text mode with the default
        /// avatar is set on the main dispatcher.
        /// </summary>
        private void SetAdminDefaultAvatar()
        {
            PlatformManager.DeviceManager.RefreshVideoDevices();
            var systemCameraEnabled =
                AppManager.Instance.GetManager<ISystemManager>().GetParameter<StringParameter>("SystemCamera")?.Value != "";
            if (systemCameraEnabled)
            {
                LiveTalkingMode = LiveTalkingMode.VideoMode;
            }
            else
            {
                PlatformManager.MainDispatcher.Invoke(() =>
                {
                    // Count() is the LINQ extension over the byte array, so a null or zero-length
                    // image both trigger loading the default avatar.
                    if (DefaultImageSource == null || DefaultImageSource.Count() == 0)
                    {
                        DefaultImageSource = LoadImageHelper.LoadDefaultUserAvatar();
                    }

                    LiveTalkingMode = LiveTalkingMode.TextMode;
                });
            }
        }

        /// <summary>
        /// The second clause of the predicate makes an initiator slot never match, so rejections
        /// change only non-initiator slots, and only when the rejecting user id is the slot's
        /// member.
        /// </summary>
        protected virtual void OnRejectMeetingNotificationArrived(object sender, RejectMeetingNotification e)
        {
            var chatMember = MeetingLiveManager.ConsultationInfo?.MeetingMemberInfos?.FirstOrDefault(
                            f => f.RoleType == CurrentRoleType && CurrentRoleType != MeetingRoleType.Initiator);
            if (chatMember != null && chatMember.Id == e.UserId)
            {
                // Runs on the main dispatcher because this notification comes from the meeting
                // manager's event; the ringing sound is stopped together with the switch to the
                // refusal state.
                PlatformManager.MainDispatcher.Invoke(() =>
                {
                    IsCanAddMeetingMember = false;
                    IsVisibleAddChatMembersFail = true;
                    MemberStates = TranslateHelper.Translate("RefuseToEnterMeeting");
                    IsVisibleCalling = false;
                    PlatformManager.MediaHelper.StopSound();
                });
            }
        }

        /// <summary>
        /// Like the reject handler, this ignores initiator slots and acts only when the accepting
        /// subscriber is the member holding this role. It runs on the calling thread, without the
        /// dispatcher.
        /// </summary>
        protected virtual void OnAcceptMeetingNotificationArrived(object sender, AcceptMeetingNotification e)
        {
            var chatMember = MeetingLiveManager.ConsultationInfo?.MeetingMemberInfos.FirstOrDefault(
                f => f.RoleType == CurrentRoleType && CurrentRoleType != MeetingRoleType.Initiator);
            if (chatMember != null && chatMember.Id == e.SubscriberId)
            {
                ChatSubscriberId = chatMember.Id;
                Description = chatMember.Name;
                if (chatMember.Id == e.SubscriberId)
                {
                    // For the Pictrue role, PushLiveState picks the mode: Idle selects video,
                    // OtherNoLive selects text with the default avatar, and any other state leaves
                    // the mode unchanged.
                    if (CurrentRoleType == MeetingRoleType.Pictrue)
                    {
                        if (e.PushLiveState == LiveStates.Idle)
                        {
                            LiveTalkingMode = LiveTalkingMode.VideoMode;
                        }
                        else if (e.PushLiveState == LiveStates.OtherNoLive)
                        {
                            if (DefaultImageSource == null || DefaultImageSource.Count() == 0)
                            {
                                DefaultImageSource = LoadImageHelper.LoadDefaultUserAvatar();
                            }

                            LiveTalkingMode = LiveTalkingMode.TextMode;
                        }
                    }

                    IsCanAddMeetingMember = false;
                    IsVisibleAddChatMembersFail = false;
                    IsVisibleCalling = false;
                    Logger.WriteLineInfo($"{nameof(ChatTalkingMemberViewModel)} OnAcceptMeetingNotificationArrived CurrentRoleType:{CurrentRoleType}");
                }
            }
        }

        /// <summary>
        /// async void because it is the ButtonCommand callback, so an exception after the await is
        /// not returned to the caller.
        /// </summary>
        protected virtual async void OnAddMember(object obj)
        {
            if (ChooseFriendsViewModel != null)
            {
                // The event is detached before Dispose, so the old chooser cannot call OnStartCall
                // after it is replaced.
                ChooseFriendsViewModel.StartCall -= OnStartCall;
                
                PlatformManager.MainDispatcher.Invoke(() =>
                {                        
                    ChooseFriendsViewModel.Dispose();
                    ChooseFriendsViewModel = null;
                });
            }
            
            Logger.WriteLineInfo($"{nameof(ChatTalkingMemberViewModel)} OnAddMember");
            
            // ConsultationInfo must be non-null here, since its TerminalInfo is read without a
            // null check; the chooser is opened in video mode for the current table and this
            // slot's role.
            ChooseFriendsViewModel =
                new ChooseFriendsViewModel(_currentChatTable, LiveTalkingMode.VideoMode, FeatureSource.Telemedicine,
                    MeetingLiveManager.ConsultationInfo.TerminalInfo, string.Empty, true, CurrentRoleType);
            ChooseFriendsViewModel.StartCall += OnStartCall;
            await _uiManager.ShowPageAsync<IChooseFriendsViewModel>(ChooseFriendsViewModel, false, false, typeof(IChatTableAppointmentViewModel), false);
        }
        
        /// <summary>
        /// A null selection is ignored; otherwise the chosen user's id and name become the slot's
        /// member while the invite is pending, and the add flag is set back to true.
        /// </summary>
        protected virtual void OnStartCall(UserAddressViewModel userAddressViewModel)
        {
            if (userAddressViewModel != null)
            {
                PlatformManager.MainDispatcher.Invoke(() =>
                {
                    IsCanAddMeetingMember = true;
                    IsVisibleAddChatMembersFail = false;
                    IsVisibleCalling = false;
                    ChatSubscriberId = userAddressViewModel?.Id;
                    Description = userAddressViewModel?.Name;
                });
                Logger.WriteLineInfo($"{nameof(ChatTalkingMemberViewModel)} OnStartCall ");
            }
        }

        /// <summary>
        /// Acts only on clear requests addressed to this slot's ChatSubscriberId; both the user's
        /// own board and all remote boards are emptied on the main dispatcher.
        /// </summary>
        private void OnClearInteractiveBoardArrived(object sender, string e)
        {
            if (e == ChatSubscriberId)
            {
                PlatformManager.MainDispatcher.Invoke(() =>
                {
                    MyInteractiveBoard.UpdateLocalData(string.Empty);
                    OtherInteractiveBoards?.Clear();
                });
            }
        }

        /// <summary>
        /// Upserts the remote board. An existing board for SubscriberId gets the new JSON, and an
        /// unknown sender gets a new board. The lookup runs on the event thread, while the change
        /// itself runs on the dispatcher.
        /// </summary>
        private void OnInteractiveBoardInfoArrived(object sender, InteractiveBoardInfo e)
        {
            if (e.ChatSubscriberId == ChatSubscriberId)
            {
                var interactiveBoard = OtherInteractiveBoards.FirstOrDefault(x => x.UserId == e.SubscriberId);
                if (interactiveBoard != null)
                {
                    PlatformManager.MainDispatcher.Invoke(()=>
                    {
                        interactiveBoard.JsonData = e.JsonData;
                    });
                }
                else
                {
                    PlatformManager.MainDispatcher.Invoke(()=>
                    {
                        OtherInteractiveBoards.Add(new InteractiveBoardViewModel(e.SubscriberId, e.JsonData));
                    });
                }
            }
        }

        /// <summary>
        /// Sends the user's own board JSON to every member of the current table under this slot's
        /// ChatSubscriberId; nothing is sent when there is no table or the table has no members.
        /// </summary>
        private void MyInteractiveBoard_JsonDataChanged(object sender, string e)
        {
            if (CurrentChatTable != null)
            {
                var member = CurrentChatTable.TableMembers.ToList();
                if (member != null && member.Any())
                {
                    var sendInteractiveBoardData = new SendInteractiveBoardData()
                    {
                        UserIds = member.Select(x => x.MemberId).ToList(),
                        ChatSubscriberId = ChatSubscriberId,
                        JsonData = e
                    };
                    ChatLiveManager.SendMyInteractiveBoardData(sendInteractiveBoardData);
                }
            }
        }

        protected void OnVideoFrameReceived(object sender, VideoFrameData e)
        {
            PreviewImageReceived?.Invoke(this, e);
        }

        /// <summary>
        /// Each += here has a matching -= in OnCurrentChatTableChanging. Keep the two lists in
        /// step, or a handler stays attached after the table changes or is attached twice. Accept
        /// and not-online events come only from the initiator side; the rest are taken from both
        /// the initiator and the recipient.
        /// </summary>
        protected virtual void OnCurrentChatTableChanged()
        {
            if (CurrentChatTable != null)
            {
                MyInteractiveBoard.JsonDataChanged += MyInteractiveBoard_JsonDataChanged;
                ChatLiveManager.InteractiveBoardInfoArrived += OnInteractiveBoardInfoArrived;
                ChatLiveManager.ClearInteractiveBoardArrived += OnClearInteractiveBoardArrived;

                MeetingLiveManager.MeetingInitiator.AcceptMeetingNotificationArrived += OnAcceptMeetingNotificationArrived;
                MeetingLiveManager.MeetingInitiator.RejectMeetingNotificationArrived += OnRejectMeetingNotificationArrived;
                MeetingLiveManager.MeetingRecipient.RejectMeetingNotificationArrived += OnRejectMeetingNotificationArrived;
                MeetingLiveManager.MeetingRecipient.MeetingMemberNotificationArrived += OnMeetingMemberNotificationArrived;
                MeetingLiveManager.MeetingInitiator.MeetingMemberNotificationArrived += OnMeetingMemberNotificationArrived;
                MeetingLiveManager.MeetingInitiator.MeetingMemberInfoNotOnlineArrived +=
                    OnMeetingMemberInfoNotOnlineArrived;
                MeetingLiveManager.MeetingInitiator.ChatMemberHeartbeatStatusNotificationArrived +=
                    OnChatMemberHeartbeatStatusNotificationArrived;
                MeetingLiveManager.MeetingRecipient.ChatMemberHeartbeatStatusNotificationArrived +=
                    OnChatMemberHeartbeatStatusNotificationArrived;
                MeetingLiveManager.MeetingRecipient.RemoteUserLeaveRoomArrived +=
                    OnRemoteUserLeaveRoomArrived;
                MeetingLiveManager.MeetingInitiator.RemoteUserLeaveRoomArrived +=
                    OnRemoteUserLeaveRoomArrived;
                MeetingLiveManager.MeetingInitiator.ChatPendingMemberTimeoutNotificationArrived +=
                    OnChatPendingMemberTimeoutNotificationArrived;
                MeetingLiveManager.MeetingRecipient.ChatPendingMemberTimeoutNotificationArrived +=
                    OnChatPendingMemberTimeoutNotificationArrived;

                // IsLive mirrors whether the handlers are attached: true here, and false after
                // they are detached.
                IsLive = true;
            }
        }

        /// <summary>
        /// ConsultationInfo is read without a null check here, unlike in the other handlers. The
        /// handler acts only when the timed-out user ids include the member holding this slot's
        /// role.
        /// </summary>
        protected virtual void OnChatPendingMemberTimeoutNotificationArrived(object sender, ChatPendingMemberTimeoutNotification e)
        {
            var meetingMember = MeetingLiveManager.ConsultationInfo.MeetingMemberInfos.FirstOrDefault(c =>
                c.RoleType == CurrentRoleType && CurrentRoleType != MeetingRoleType.Initiator);
            if (meetingMember == null)
                return;

            if (e.UserIds.FirstOrDefault(f => f == meetingMember.Id) != null)
            {
                PlatformManager.MainDispatcher.Invoke(() =>
                {
                    // The member is looked up again on the dispatcher, and the Pictrue role keeps
                    // the slot with a "NoResponse" failure state. Any other role has its slot
                    // hidden instead.
                    var meetingMemberInfo = MeetingLiveManager.ConsultationInfo?.MeetingMemberInfos?.FirstOrDefault(
                        f => f.RoleType == CurrentRoleType && CurrentRoleType != MeetingRoleType.Initiator);
                    if (meetingMemberInfo != null && meetingMemberInfo.RoleType == MeetingRoleType.Pictrue)
                    {
                        IsCanAddMeetingMember = false;
                        IsVisibleAddChatMembersFail = true;
                        MemberStates = TranslateHelper.Translate("NoResponse");
                        IsVisibleCalling = false;
                        PlatformManager.MediaHelper.StopSound();
                        return;
                    }

                    IsVisible = false;
                });
            }
        }

        /// <summary>
        /// Leave-room and heartbeat events both go through LeaveMemberHandle, using the member that
        /// holds this slot's role, excluding initiator slots.
        /// </summary>
        protected virtual void OnRemoteUserLeaveRoomArrived(string userId, int reason)
        {
            var chatMember = MeetingLiveManager.ConsultationInfo?.MeetingMemberInfos.FirstOrDefault(
                            f => f.RoleType == CurrentRoleType && CurrentRoleType != MeetingRoleType.Initiator);
            LeaveMemberHandle(chatMember, userId);
        }

        protected virtual void OnChatMemberHeartbeatStatusNotificationArrived(object sender,
            ChatMemberHeartbeatStatusNotification e)
        {
            var chatMember = MeetingLiveManager.ConsultationInfo?.MeetingMemberInfos.FirstOrDefault(
                            f => f.RoleType == CurrentRoleType && CurrentRoleType != MeetingRoleType.Initiator);
            LeaveMemberHandle(chatMember, e.HeartBeatMemberId);

        }

        /// <summary>
        /// Writes a log entry only when the given member is non-null and its id equals
        /// leaveMemberId; the slot state is not changed.
        /// </summary>
        protected void LeaveMemberHandle(MeetingMemberInfo meetingMemberInfo, string leaveMemberId)
        {
            if (meetingMemberInfo != null)
            {
                if (meetingMemberInfo.Id == leaveMemberId)
                {
                    Logger.WriteLineInfo(nameof(ChatTalkingMemberViewModel) +
                                  " LeaveMemberHandle meetingMemberInfoId:" + meetingMemberInfo.Id +
                                  ",leaveMemberId:" + leaveMemberId +
                                  ".");
                }
            }
        }

        /// <summary>
        /// Matches on role alone, with no id check and no initiator exclusion, and switches the
        /// slot to the failure state on the dispatcher. The switch has no default, so for other
        /// states MemberStates keeps its previous text.
        /// </summary>
        protected virtual void OnMeetingMemberInfoNotOnlineArrived(object sender, MeetingMemberInfo e)
        {
            if (e.RoleType == CurrentRoleType)
            {
                PlatformManager.MainDispatcher.Invoke(() =>
                {
                    IsCanAddMeetingMember = false;
                    IsVisibleAddChatMembersFail = true;
                    switch (e.State)
                    {
                        case LiveStates.Offline:
                            MemberStates = TranslateHelper.Translate("Offline");
                            break;
                        case LiveStates.VersionLow:
                            MemberStates = TranslateHelper.Translate("VersionLow");
                            break;
                        case LiveStates.OfflineReject:
                            MemberStates = TranslateHelper.Translate("RefuseToEnterMeeting");
                            break;
                        case LiveStates.Busy:
                            MemberStates = TranslateHelper.Translate("OtherIsBusy");
                            break;
               
                    }
                    IsVisibleCalling = false;
                    // A hint message is shown as well as the inline status text, and the ringing
                    // sound is stopped.
                    SetCallFailUIStates(e);
                    PlatformManager.MediaHelper.StopSound();
                });
            }
        }

        /// <summary>
        /// Shows "&lt;Name&gt; &lt;translated state&gt;" for the four named states, stopping at the
        /// first match; other states show no hint. Busy uses the "IsBusy" key here, while the
        /// inline status uses "OtherIsBusy".
        /// </summary>
        protected void SetCallFailUIStates(MeetingMemberInfo e)
        {
            if (e.State == LiveStates.Offline)
            {
                _uiManager.ShowHintMessage(e.Name + " " + TranslateHelper.Translate("Offline"));
                return;
            }
            if (e.State == LiveStates.VersionLow)
            {
                _uiManager.ShowHintMessage(e.Name + " " + TranslateHelper.Translate("VersionLow"));
                return;
            }
            if (e.State == LiveStates.OfflineReject)
            {
                _uiManager.ShowHintMessage(e.Name + " " + TranslateHelper.Translate("RefuseToEnterMeeting"));
                return;
            }
            if (e.State == LiveStates.Busy)
            {
                _uiManager.ShowHintMessage(e.Name + " " + TranslateHelper.Translate("IsBusy"));
            }
        }

        /// <summary>
        /// Uses the first member in the notification that holds this slot's role, skipping
        /// initiator slots; operation types other than Add and Delete are ignored. It runs on the
        /// calling thread.
        /// </summary>
        protected virtual void OnMeetingMemberNotificationArrived(object sender, MeetingMemberNotification e)
        {
            var meetingMember = e.Members.FirstOrDefault(
                                f => f.RoleType == CurrentRoleType && CurrentRoleType != MeetingRoleType.Initiator);
            if (meetingMember != null)
            {
                if (meetingMember.OperationType == ClientMessageOperationType.Add)
                {
                    // Same mode choice as the accept handler: Idle selects video, OtherNoLive
                    // selects text with the default avatar.
                    if (CurrentRoleType == MeetingRoleType.Pictrue)
                    {
                        if (meetingMember.PushLiveState == LiveStates.Idle)
                        {
                            LiveTalkingMode = LiveTalkingMode.VideoMode;
                        }
                        else if(meetingMember.PushLiveState == LiveStates.OtherNoLive)
                        {
                            if (DefaultImageSource == null||DefaultImageSource.Count()==0)
                            {
                                DefaultImageSource = LoadImageHelper.LoadDefaultUserAvatar();
                            }

                            LiveTalkingMode = LiveTalkingMode.TextMode;
                        }
                    }
                    ChatSubscriberId = meetingMember?.Id;
                    Description = meetingMember?.Name;
                    IsCanAddMeetingMember = false;
                    IsVisibleAddChatMembersFail = false;
                    IsVisibleCalling = false;
                    IsVisible = true;

                    return;
                }

                // On Delete a hint is shown. An initiator keeps the slot visible, but empty and
                // with the add button; any other viewer has the slot hidden.
                if (meetingMember.OperationType == ClientMessageOperationType.Delete)
                {
                    _uiManager.ShowHintMessage(meetingMember?.Name + " " + TranslateHelper.Translate("ExitConsultation"));
                    var currentUser = MeetingLiveManager.ConsultationInfo?.MeetingMemberInfos.FirstOrDefault(
                                f => f.Id == _miviVelClientManager.Account.AccountId);
                    if (currentUser is { RoleType: MeetingRoleType.Initiator })
                    {
                        IsCanAddMeetingMember = true;
                        IsVisibleAddChatMembersFail = false;
                        IsVisibleCalling = false;
                        ChatSubscriberId = string.Empty;
                        Description = string.Empty;
                        return;
                    }
                    IsVisible = false;
                }
            }
        }
        
        /// <summary>
        /// Runs before the new table is stored, so the check sees the outgoing table; with no
        /// previous table there is nothing to detach.
        /// </summary>
        protected virtual void OnCurrentChatTableChanging()
        {
            if (CurrentChatTable != null)
            {
                MyInteractiveBoard.JsonDataChanged -= MyInteractiveBoard_JsonDataChanged;
                ChatLiveManager.InteractiveBoardInfoArrived -= OnInteractiveBoardInfoArrived;
                ChatLiveManager.ClearInteractiveBoardArrived -= OnClearInteractiveBoardArrived;
                MeetingLiveManager.MeetingInitiator.AcceptMeetingNotificationArrived -=
                    OnAcceptMeetingNotificationArrived;
                MeetingLiveManager.MeetingInitiator.RejectMeetingNotificationArrived -=
                    OnRejectMeetingNotificationArrived;
                MeetingLiveManager.MeetingRecipient.RejectMeetingNotificationArrived -=
                    OnRejectMeetingNotificationArrived;
                MeetingLiveManager.MeetingRecipient.MeetingMemberNotificationArrived -=
                    OnMeetingMemberNotificationArrived;
                MeetingLiveManager.MeetingInitiator.MeetingMemberNotificationArrived -=
                    OnMeetingMemberNotificationArrived;
                MeetingLiveManager.MeetingInitiator.MeetingMemberInfoNotOnlineArrived -=
                    OnMeetingMemberInfoNotOnlineArrived;
                MeetingLiveManager.MeetingRecipient.RemoteUserLeaveRoomArrived -=
                    OnRemoteUserLeaveRoomArrived;
                MeetingLiveManager.MeetingInitiator.RemoteUserLeaveRoomArrived -=
                    OnRemoteUserLeaveRoomArrived;
                MeetingLiveManager.MeetingInitiator.ChatMemberHeartbeatStatusNotificationArrived -=
                    OnChatMemberHeartbeatStatusNotificationArrived;
                MeetingLiveManager.MeetingRecipient.ChatMemberHeartbeatStatusNotificationArrived -=
                    OnChatMemberHeartbeatStatusNotificationArrived;
                MeetingLiveManager.MeetingInitiator.ChatPendingMemberTimeoutNotificationArrived -=
                    OnChatPendingMemberTimeoutNotificationArrived;
                MeetingLiveManager.MeetingRecipient.ChatPendingMemberTimeoutNotificationArrived -=
                    OnChatPendingMemberTimeoutNotificationArrived;

                IsLive = false;
            }
        }

        /// <summary>
        /// Clearing the table runs the detach path before base disposal, so manager events no
        /// longer reach this instance.
        /// </summary>
        protected override void DoDispose()
        {
            CurrentChatTable = null;
            base.DoDispose();
        }

        /// <summary>
        /// Peers are told to clear only when isNotifyOthers is true, a table with members exists,
        /// and there is something to clear: the user's own JSON is non-empty or a remote board
        /// exists. The local clear below always runs. For example, with isNotifyOthers false, only
        /// local state is emptied.
        /// </summary>
        public void ClearInteractiveBoard(bool isNotifyOthers = true)
        {
            if (isNotifyOthers)
            {
                if (CurrentChatTable != null)
                {
                    var member = CurrentChatTable.TableMembers.ToList();
                    if (member != null && member.Any())
                    {
                        if (!string.IsNullOrEmpty(MyInteractiveBoard.JsonData) || (OtherInteractiveBoards != null && OtherInteractiveBoards.Any()))
                        {
                            var sendInteractiveBoardData = new ClearInteractiveBoardData()
                            {
                                UserIds = member.Select(x => x.MemberId).ToList(),
                                ChatSubscriberId = ChatSubscriberId
                            };
                            ChatLiveManager.ClearInteractiveBoardData(sendInteractiveBoardData);
                        }
                    }
                }
            }

            MyInteractiveBoard.UpdateLocalData(string.Empty);
            OtherInteractiveBoards?.Clear();
            // Also empties the board collection held by ChatLiveManager, so its copy matches this
            // view model after the clear.
            ChatLiveManager.InteractiveBoards?.Clear();
        }
    }
}

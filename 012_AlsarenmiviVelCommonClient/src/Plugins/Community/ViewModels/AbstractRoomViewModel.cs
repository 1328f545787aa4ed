using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Timers;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Common.Interfaces;
using Alsaren.miviVel.Common.Client.Managers;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Plugins.Community.ViewModels.ConsultationViewModel;
using Alsaren.miviVel.Protocol.Messages.Client.LiveTalking;

namespace Alsaren.miviVel.Common.Client.Plugins.Community.ViewModels
{
    /// <summary>
    /// Base of a live talk room: its members' places, the talk's tool commands (hang up, mute,
    /// camera, terminal, report), the talk timer and the screen layout.
    /// </summary>
    public abstract class AbstractRoomViewModel : ViewModel
    {
        /// <summary>The signed-in account.</summary>
        protected readonly IAccountManager _accountManager;

        /// <summary>Remote consultations.</summary>
        protected readonly IRemoteDiagnosisManager _remoteDiagnosisManager;

        /// <summary>The shell's UI.</summary>
        protected readonly IUIManager _uiManager;

        /// <summary>The shell's platform.</summary>
        protected readonly IPlatformManager _platformManager;

        /// <summary>Counts the talk's time, one tick a second.</summary>
        protected readonly Timer _timer;

        /// <summary>The member shown large.</summary>
        protected IChatMemberViewModel _selectedLive;

        /// <summary>How the room talks.</summary>
        protected LiveTalkingMode _liveTalkingMode;

        /// <summary>The terminal's place.</summary>
        protected MeetingTerminalViewModel _terminalViewModel;

        /// <summary>Whether the speaker is muted.</summary>
        protected bool _isSpeakerMute;

        /// <summary>Whether the microphone is muted.</summary>
        protected bool _isMicMute;

        /// <summary>How long the talk has run.</summary>
        protected TimeSpan _talkTime;

        private bool _isMute;
        private bool _showLeftScreen;
        private bool _isVisibleTalkingTool;
        private bool _isCanRecord;

        /// <summary>
        /// Creates the room, as an appointment's (consultation's) room or not, shown in the parent.
        /// </summary>
        protected AbstractRoomViewModel(bool isAppointment, ViewModel parentViewModel)
        {
            IsAppointment = isAppointment;
            ParentViewModel = parentViewModel;
            _accountManager = AppManager.Instance.GetManager<IAccountManager>();
            _remoteDiagnosisManager = AppManager.Instance.GetManager<IRemoteDiagnosisManager>();
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            ChatMemberCollection = new ObservableCollection<IChatMemberViewModel>();
            _timer = new Timer(1000);
            _timer.Elapsed += (s, e) =>
            {
                _talkTime += TimeSpan.FromSeconds(1);
                OnPropertyChanged(() => TalkTimeString);
            };
            HangUpCommand = new ButtonCommand(OnClose, "EndConsultation");
            MuteCommand = new ButtonCommand(OnMute, "Mute");
            SwitchCameraCommand = new ButtonCommand(OnSwitchCamera, "SwitchCamera");
            CloseTerminalCommand = new ButtonCommand(OnCloseTerminal, "CloseTerminal") { IsVisible = false };
            ReportCommand = new ButtonCommand(OnExecuteReport, "Report") { IsVisible = false };
            RefreshCommand = new ButtonCommand(OnRefresh, "Refresh");
            NormalScreenCommand = new ButtonCommand(SetNormalScreen, "NormalScreen");
            ShowSingleUltrasonicVideoCommand = new ButtonCommand(o => ShowAppointmentLeftView(), "ShowSingleUltrasonicVideo");
            var meetingLiveManager = AppManager.Instance.GetManager<IMeetingLiveManager>();
            if (meetingLiveManager != null)
            {
                meetingLiveManager.TerminalLiveScreenStateChanged += OnTerminalLiveScreenStateChanged;
            }
        }

        /// <summary>Raised when the room's video finished loading (true) or went back to the normal layout.</summary>
        public abstract event EventHandler<bool> LoadEndChanged;

        /// <summary>Raised when the room became active (true) or inactive in its appointment page.</summary>
        public abstract event EventHandler<bool> IsChatRoomActive;

        /// <summary>Whether the room belongs to an appointment (consultation).</summary>
        public bool IsAppointment { get; set; }

        /// <summary>The view model showing the room.</summary>
        public ViewModel ParentViewModel { get; set; }

        /// <summary>The members' places (the terminal's first).</summary>
        public ObservableCollection<IChatMemberViewModel> ChatMemberCollection { get; }

        /// <summary>Ends the talk.</summary>
        public ButtonCommand HangUpCommand { get; }

        /// <summary>Mutes the remote member.</summary>
        public ButtonCommand MuteCommand { get; }

        /// <summary>Switches the camera.</summary>
        public ButtonCommand SwitchCameraCommand { get; }

        /// <summary>Closes the terminal's live view.</summary>
        public ButtonCommand CloseTerminalCommand { get; }

        /// <summary>Opens the consultation's report.</summary>
        public ButtonCommand ReportCommand { get; }

        /// <summary>Refreshes the terminal's live view.</summary>
        public ButtonCommand RefreshCommand { get; }

        /// <summary>Goes back to the normal layout.</summary>
        public ButtonCommand NormalScreenCommand { get; }

        /// <summary>Shows the ultrasound video alone.</summary>
        public ButtonCommand ShowSingleUltrasonicVideoCommand { get; }

        /// <summary>How long the talk has run, as hh:mm:ss.</summary>
        public string TalkTimeString => _talkTime.ToString(@"hh\:mm\:ss");

        /// <summary>Whether the camera shows in the big terminal player.</summary>
        public bool IsCameraInBigTerminalPlayer => _terminalViewModel?.IsCameraInBigTerminalPlayer ?? false;

        /// <summary>How the room talks.</summary>
        public LiveTalkingMode LiveTalkingMode
        {
            get => _liveTalkingMode;
            set
            {
                if (_liveTalkingMode != value)
                {
                    _liveTalkingMode = value;
                    OnPropertyChanged(() => LiveTalkingMode);
                }
            }
        }

        /// <summary>Whether the remote member is muted.</summary>
        public bool IsMute
        {
            get => _isMute;
            set
            {
                if (_isMute != value)
                {
                    _isMute = value;
                    OnPropertyChanged(() => IsMute);
                }
            }
        }

        /// <summary>Whether the speaker is muted.</summary>
        public bool IsSpeakerMute
        {
            get => _isSpeakerMute;
            set
            {
                if (_isSpeakerMute != value)
                {
                    _isSpeakerMute = value;
                    OnPropertyChanged(() => IsSpeakerMute);
                }
            }
        }

        /// <summary>Whether the microphone is muted.</summary>
        public bool IsMicMute
        {
            get => _isMicMute;
            set
            {
                if (_isMicMute != value)
                {
                    _isMicMute = value;
                    OnPropertyChanged(() => IsMicMute);
                }
            }
        }

        /// <summary>Whether the big left screen shows.</summary>
        public bool ShowLeftScreen
        {
            get => _showLeftScreen;
            set
            {
                if (_showLeftScreen != value)
                {
                    _showLeftScreen = value;
                    OnPropertyChanged(() => ShowLeftScreen);
                }
            }
        }

        /// <summary>Whether the talk's tools show.</summary>
        public bool IsVisibleTalkingTool
        {
            get => _isVisibleTalkingTool;
            set
            {
                if (_isVisibleTalkingTool != value)
                {
                    _isVisibleTalkingTool = value;
                    OnPropertyChanged(() => IsVisibleTalkingTool);
                }
            }
        }

        /// <summary>Whether the account may record the talk.</summary>
        public bool IsCanRecord
        {
            get => _isCanRecord;
            set
            {
                if (_isCanRecord != value)
                {
                    _isCanRecord = value;
                    OnPropertyChanged(() => IsCanRecord);
                }
            }
        }

        /// <summary>Follows the terminal's live screen layout.</summary>
        protected virtual void OnTerminalLiveScreenStateChanged(object sender, TerminalScreenState e)
        {
        }

        /// <summary>Follows the camera moving into (true) or out of the big terminal player.</summary>
        protected virtual void OnCameraPositionChanged(object sender, bool isInBigTerminalPlayer)
        {
            OnPropertyChanged(() => IsCameraInBigTerminalPlayer);
        }

        /// <summary>Opens the consultation's report.</summary>
        protected virtual void OnExecuteReport(object obj)
        {
        }

        /// <summary>Tells that the room's video finished loading.</summary>
        public virtual void OnLoadEndChanged()
        {
        }

        /// <summary>Closes the terminal's live view.</summary>
        protected virtual void OnCloseTerminal(object obj)
        {
        }

        /// <summary>Moves the room into (or out of) an appointment page.</summary>
        public virtual void ChangeAppointmentStatus(bool isAppointment, ViewModel parentViewModel, string linstenerId = null)
        {
            IsAppointment = isAppointment;
            ParentViewModel = parentViewModel;
        }

        /// <summary>Clears the room's members and views.</summary>
        public virtual void CleanupChatRoomUI()
        {
        }

        /// <summary>Follows the terminal's live view closing.</summary>
        protected virtual void OnTerminalClosed()
        {
        }

        /// <summary>Shows or hides the member shown large.</summary>
        public virtual void SetSelectedLiveVisibleStatus(bool isVisible)
        {
        }

        /// <summary>Goes back to the normal layout.</summary>
        protected virtual void SetNormalScreen(object obj)
        {
        }

        /// <summary>Shows the terminal on the appointment page's left side.</summary>
        protected virtual void ShowAppointmentLeftView()
        {
        }

        /// <summary>Refreshes the terminal's live view.</summary>
        protected virtual void OnRefresh(object obj)
        {
        }

        /// <summary>Leaves the room for another chat table.</summary>
        public virtual void SwitchTable()
        {
        }

        /// <summary>Ends the talk.</summary>
        protected virtual void OnClose(object obj)
        {
        }

        /// <summary>Mutes the remote member.</summary>
        protected virtual void OnMute(object obj)
        {
        }

        /// <summary>Switches the camera.</summary>
        protected virtual void OnSwitchCamera(object obj)
        {
        }

        /// <summary>Ends the live talk, asking first when a meeting runs.</summary>
        public virtual Task CloseLiveTalking()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Clears the drawings on every member's video, telling the members.
        /// </summary>
        protected void ClearInteractiveBoard()
        {
            foreach (var member in ChatMemberCollection)
            {
                (member as ChatTalkingMemberViewModel)?.ClearInteractiveBoard();
                (member as MeetingTerminalViewModel)?.ClearInteractiveBoard();
            }
        }

        /// <summary>Stops the timer and the room's subscriptions.</summary>
        protected override void DoDispose()
        {
            _timer.Stop();
            _timer.Dispose();
            var meetingLiveManager = AppManager.Instance.GetManager<IMeetingLiveManager>();
            if (meetingLiveManager != null)
            {
                meetingLiveManager.TerminalLiveScreenStateChanged -= OnTerminalLiveScreenStateChanged;
            }
            base.DoDispose();
        }
    }
}

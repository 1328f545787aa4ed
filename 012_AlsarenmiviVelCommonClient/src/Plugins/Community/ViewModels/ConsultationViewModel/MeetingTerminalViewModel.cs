/*
 * Shows one terminal's live video inside a meeting, together with the interactive boards drawn
 * over it. Assigning TerminalInfo drives the rest: a non-null value turns IsLive on, which
 * attaches the video provider and meeting handlers, and sets ChatSubscriberId, which rebuilds the
 * boards from the chat manager's stored data. Edits to my board are sent out through
 * SendMyInteractiveBoardData. Incoming board data and clear requests are applied through the main
 * dispatcher. Refresh cases from the provider may restart the live through RefreshTerminalLive,
 * and DoDispose detaches the manager and provider handlers.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Managers;
using Alsaren.miviVel.Common.Client.Managers.Community;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.Community;
using Alsaren.miviVel.Common.Client.Plugins.Lorvizo.Interfaces;
using Alsaren.miviVel.Common.Client.Plugins.Lorvizo.ViewModels;
using Alsaren.miviVel.Common.Client.Common.Interfaces;
using Alsaren.miviVel.Push.Configuration;
using Alsaren.miviVel.Protocol.Messages.Client.LiveTalking;
using Alsaren.miviVel.Protocol.Infrastructures;
using System;
using System.Windows;

namespace Alsaren.miviVel.Common.Client.Plugins.Community.ViewModels.ConsultationViewModel {
  public class MeetingTerminalViewModel : ViewModel, IChatMemberViewModel {
    TerminalInfo _terminalInfo;
    IChatLiveManager _chatLiveManager;
    IMeetingLiveManager _meetingLiveManager;
    MeetingLiveVideoProvider _meetingLiveVideoProvider;
    IvCloudClientManager _miviVelClientManager;
    IPlatformManager _platformManager;
    IUIManager _uiManager;
    LiveStatus _terminalVideoStatus;
    LiveStatus _cameraVideoStatus;
    ConsultationInfo _consultationInfo;

    /// <summary>
    /// Starts as "CameraLive" and raises a change only when a different value is set.
    /// </summary>
    string _smallPlayerHideTitle = "CameraLive";
    public string SmallPlayerHideTitle {
      get { return _smallPlayerHideTitle; }
      set {
        if (_smallPlayerHideTitle != value) {
          _smallPlayerHideTitle = value;
          OnPropertyChanged(() => SmallPlayerHideTitle);
        }
      }
    }

    public event EventHandler<bool> IsLiveChanged;

    bool _isLive;

    public bool IsBlockSelectedItemPreviewMouseDown { get; set; }

    /// <summary>
    /// Switching from one terminal to another sets IsLive false and then true, so the stream
    /// handlers are detached and attached again for the new terminal. Setting null only turns
    /// IsLive off and leaves ChatSubscriberId as it was. A non-null value also moves
    /// ChatSubscriberId to the terminal's Id, which resets the boards.
    /// </summary>
    public TerminalInfo TerminalInfo {
      get => _terminalInfo;
      set {
        if (_terminalInfo != value) {
          if (_terminalInfo != null) {
            IsLive = false;
          }
          _terminalInfo = value;
          if (_terminalInfo != null) {
            IsLive = true;
            ChatSubscriberId = TerminalInfo.Id;
          }
        }
      }
    }

    public LiveStatus TerminalVideoStatus {
      get => _terminalVideoStatus;
      set {
        if (_terminalVideoStatus != value) {
          _terminalVideoStatus = value;
          OnPropertyChanged(() => TerminalVideoStatus);
        }
      }
    }

    public LiveStatus CameraVideoStatus {
      get => _cameraVideoStatus;
      set {
        if (_cameraVideoStatus != value) {
          _cameraVideoStatus = value;
          OnPropertyChanged(() => CameraVideoStatus);
        }
      }
    }

    /// <summary>
    /// OnLiveChanging runs before the flag changes and removes the stream handlers. OnLiveChanged
    /// attaches them only when the new value is true, so going live twice in a row never leaves a
    /// second copy attached. IsLiveChanged listeners get the new value after the property
    /// notification.
    /// </summary>
    public bool IsLive {
      get { return _isLive; }
      set {
        if (_isLive != value) {
          OnLiveChanging();
          _isLive = value;
          OnPropertyChanged(() => IsLive);
          OnLiveChanged();
          IsLiveChanged?.Invoke(this, _isLive);
        }
      }
    }

    bool _isShowMyInteractiveBoard;
    public bool IsShowMyInteractiveBoard {
      get {
        return _isShowMyInteractiveBoard;
      }
      set {
        if (_isShowMyInteractiveBoard != value) {
          _isShowMyInteractiveBoard = value;
          OnPropertyChanged(() => IsShowMyInteractiveBoard);
        }
      }
    }

    string _positionOnCollection;
    /// <summary>
    /// Unlike the other setters, this one raises the change notification on every assignment, even
    /// for an equal value.
    /// </summary>
    public string PositionOnCollection {
      get { return _positionOnCollection; }
      set {
        _positionOnCollection = value;
        OnPropertyChanged(() => PositionOnCollection);
      }
    }

    public event EventHandler<VideoFrameData> TerminalFrameDataReceived;
    public event EventHandler<VideoFrameData> CameraFrameDataReceived;
    public event EventHandler<LiveStatusData> CameraLiveStatusChanged;
    public event EventHandler<TerminalInfo> TerminalInfoChangedWhileLiving;

    public event EventHandler<bool> SmallPlayerPositionChanged;
    public void OnSmallPlayerPositionChanged(bool positionChanged) {
      SmallPlayerPositionChanged?.Invoke(this, positionChanged);
    }

    public bool IsCameraInBigTerminalPlayer { get; private set; } = false;
    public event EventHandler<bool> CameraPositionChanged;
    /// <summary>
    /// The position is stored on every call, but CameraPositionChanged is raised only while the
    /// meeting's terminal state is Success. A missing ConsultationInfo or TerminalInfo makes the
    /// check false rather than throwing.
    /// </summary>
    public void OnCameraPositionChanged(bool isPosition) {
      try {
        IsCameraInBigTerminalPlayer = isPosition;
        if (_meetingLiveManager.ConsultationInfo?.TerminalInfo?.State == LiveStates.Success) {
          CameraPositionChanged?.Invoke(this, isPosition);
        }
      } catch (Exception e) {
        Logger.WriteLineError($"MeetingTerminalViewModel OnCameraPositionChanged ex:{e}");
      }
    }

    string _chatSubscriberId;
    /// <summary>
    /// Boards are scoped to one subscriber id. A new id empties my board locally and rebuilds
    /// OtherInteractiveBoards from the chat manager's stored info for each meeting member under
    /// that id. Members with no stored info get no board.
    /// </summary>
    public string ChatSubscriberId {
      get => _chatSubscriberId;
      set {
        if (_chatSubscriberId != value) {
          _chatSubscriberId = value;
          MyInteractiveBoard.UpdateLocalData(string.Empty);
          OtherInteractiveBoards.Clear();
          var members = _meetingLiveManager.ConsultationInfo.MeetingMemberInfos;
          if (members != null) {
            foreach (var item in members) {
              var interactiveBoardInfo = _chatLiveManager.GetInteractiveBoardInfo(item.Id, ChatSubscriberId);
              if (interactiveBoardInfo != null)
                OtherInteractiveBoards.Add(new InteractiveBoardViewModel(interactiveBoardInfo.SubscriberId, interactiveBoardInfo.JsonData));
            }
          }
        }
      }
    }

    public InteractiveBoardViewModel MyInteractiveBoard { get; set; }
    public ObservableCollection<InteractiveBoardViewModel> OtherInteractiveBoards { get; set; }

    public LocalChatTable CurrentChatTable { get; set; }

    public ButtonCommand ClearMyInteractiveBoard { get; set; }

    /// <summary>
    /// The managers are fetched before Initialize because it subscribes to them and reads the
    /// account id.
    /// </summary>
    public MeetingTerminalViewModel(ConsultationInfo consultationInfo) {
      _consultationInfo = consultationInfo;
      _chatLiveManager = AppManager.Instance.GetManager<IChatLiveManager>();
      _meetingLiveManager = AppManager.Instance.GetManager<IMeetingLiveManager>();
      _miviVelClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();
      Initialize();
    }

    public virtual void Init(string listenerId) { }
    /// <summary>
    /// Order matters here. The video provider is read before TerminalInfo is assigned, because a
    /// non-null terminal turns IsLive on and OnLiveChanged attaches to that provider. The boards
    /// are created before that too, because the ChatSubscriberId setter clears and refills them.
    /// </summary>
    protected void Initialize() {
      _meetingLiveVideoProvider = _meetingLiveManager.MeetingLiveVideoProvider;

      _meetingLiveManager.RequestOpenTerminalSucceed += OnRequestOpenTerminalSucceed;
      _meetingLiveManager.MeetingInitiator.AcceptMeetingNotificationArrived += OnConnected;

      _meetingLiveManager.MeetingRecipient.StartMeetingNotificationArrived += OnStartMeetingNotificationArrived;

      _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
      _uiManager = AppManager.Instance.GetManager<IUIManager>();

      MyInteractiveBoard = new InteractiveBoardViewModel(_miviVelClientManager.Account.AccountId, string.Empty);
      MyInteractiveBoard.JsonDataChanged += MyInteractiveBoard_JsonDataChanged;
      OtherInteractiveBoards = new ObservableCollection<InteractiveBoardViewModel>();
      _chatLiveManager.InteractiveBoardInfoArrived += OnInteractiveBoardInfoArrived;
      _chatLiveManager.ClearInteractiveBoardArrived += OnClearInteractiveBoardArrived;

      // Picks up a terminal that is already part of the current consultation; a null value leaves
      // the view not live.
      TerminalInfo = _meetingLiveManager.ConsultationInfo?.TerminalInfo;
      ClearMyInteractiveBoard = new ButtonCommand(OnClearMyInteractiveBoard);

      if (_consultationInfo == null)
        throw new InvalidOperationException("consultationInfo is null");
      // Only an account found among the members with the Initiator or Recipient role shows its own
      // board. Any other role, or no matching member, hides it.
      var memberInfo = _consultationInfo.MeetingMemberInfos.FirstOrDefault(f => f.Id == _miviVelClientManager.Account.AccountId);
      if (memberInfo != null && (memberInfo.RoleType == MeetingRoleType.Initiator || memberInfo.RoleType == MeetingRoleType.Recipient)) {
        IsShowMyInteractiveBoard = true;
      } else {
        MyInteractiveBoard.IsVisible = false;
        IsShowMyInteractiveBoard = false;
      }
    }

    /// <summary>
    /// Like OnConnected and OnRequestOpenTerminalSucceed, this routes the new terminal through the
    /// TerminalInfo setter, which reattaches the stream handlers and resets the boards when the id
    /// changes.
    /// </summary>
    void OnStartMeetingNotificationArrived(object sender, ConsultationInfo e) {
      TerminalInfo = e.TerminalInfo;
    }

    /// <summary>
    /// Clears only my own board; the other members' boards are left as they are.
    /// </summary>
    void OnClearMyInteractiveBoard(object obj) {
      MyInteractiveBoard.JsonData = string.Empty;
    }

    /// <summary>
    /// Clear requests for other subscriber ids are ignored. The reset runs through the main
    /// dispatcher, and Invoke waits until it is done.
    /// </summary>
    void OnClearInteractiveBoardArrived(object sender, string e) {
      if (e == ChatSubscriberId) {
        _platformManager.MainDispatcher.Invoke(new Action(() => {
          MyInteractiveBoard.UpdateLocalData(string.Empty);
          OtherInteractiveBoards?.Clear();
        }));
      }
    }

    /// <summary>
    /// Every change to my board is pushed to the meeting members at once.
    /// </summary>
    void MyInteractiveBoard_JsonDataChanged(object sender, string e) {
      SendMyInteractiveBoardData(e);
    }

    /// <summary>
    /// Data for the current subscriber either replaces the JSON of the board whose UserId matches
    /// the sender or adds a new board. For example, the first message from member X adds X's board,
    /// and a later one only updates it. The lookup runs on the calling thread, while the change
    /// itself is made on the main dispatcher.
    /// </summary>
    void OnInteractiveBoardInfoArrived(object sender, InteractiveBoardInfo e) {
      if (e.ChatSubscriberId == ChatSubscriberId) {
        var board = OtherInteractiveBoards.FirstOrDefault(x => x.UserId == e.SubscriberId);
        if (board != null) {
          _platformManager.MainDispatcher.Invoke(new Action(() => {
            board.JsonData = e.JsonData;
          }));
        } else {
          _platformManager.MainDispatcher.Invoke(new Action(() => {
            OtherInteractiveBoards.Add(new InteractiveBoardViewModel(e.SubscriberId, e.JsonData));
          }));
        }
      }
    }
    private void OnConnected(object sender, AcceptMeetingNotification e) {
      TerminalInfo = _meetingLiveManager.ConsultationInfo?.TerminalInfo;
    }

    void OnRequestOpenTerminalSucceed(object sender, OpenTerminalSuccessParameter e) {
      TerminalInfo = e.TerminalInfo;
    }

    private void OnTerminalFrameDataReceived(object sender, VideoFrameData e) {
      TerminalFrameDataReceived?.Invoke(sender, e);
    }

    /// <summary>
    /// Attaches the handlers only when a provider exists and the view has just gone live. The
    /// accept and member notifications resend my board, so members who join later also receive it.
    /// </summary>
    protected virtual void OnLiveChanged() {
      if (_meetingLiveVideoProvider != null && _isLive) {
        _meetingLiveManager.MeetingInitiator.AcceptMeetingNotificationArrived += OnAcceptMeetingNotificationArrived;
        _meetingLiveManager.MeetingRecipient.MeetingMemberNotificationArrived += OnMeetingMemberNotificationArrived;
        _meetingLiveVideoProvider.TerminalLiveStatusChanged += OnTerminalLiveStatusChanged;
        _meetingLiveVideoProvider.CameraLiveStatusChanged += OnCameraLiveStatusChanged;
        _meetingLiveVideoProvider.TerminalRefreshCaseHappened += OnTerminalRefreshCaseHappened;
        _meetingLiveVideoProvider.TerminalImageFrameArrived += OnTerminalFrameDataReceived;
        _meetingLiveVideoProvider.TerminalCameraFrameArrived += OnCameraFrameDataReceived;
      }
    }

    void OnAcceptMeetingNotificationArrived(object sender, AcceptMeetingNotification e) {
      SendMyInteractiveBoardData(MyInteractiveBoard.JsonData);
    }

    void OnMeetingMemberNotificationArrived(object sender, MeetingMemberNotification e) {
      SendMyInteractiveBoardData(MyInteractiveBoard.JsonData);
    }

    /// <summary>
    /// Sends one message, addressed to the ids of all current members, under the current subscriber
    /// id. When there is no ConsultationInfo or the member list is empty, nothing is sent.
    /// </summary>
    void SendMyInteractiveBoardData(string jsonData) {
      var members = _meetingLiveManager.ConsultationInfo?.MeetingMemberInfos;
      if (members != null && members.Any()) {
        SendInteractiveBoardData boardData = new SendInteractiveBoardData() {
          UserIds = members.Select(x => x.Id).ToList(),
          ChatSubscriberId = ChatSubscriberId,
          JsonData = jsonData,
        };
        _chatLiveManager.SendMyInteractiveBoardData(boardData);
      }
    }

    /// <summary>
    /// The event is forwarded on the provider's thread before the status property is updated on the
    /// main dispatcher.
    /// </summary>
    private void OnCameraLiveStatusChanged(object sender, LiveStatusData e) {
      CameraLiveStatusChanged?.Invoke(sender, e);
      _platformManager.MainDispatcher.Invoke(new Action(() => {
        CameraVideoStatus = e.Status;
      }));
    }

    private void OnTerminalLiveStatusChanged(object sender, LiveStatusData e) {
      _platformManager.MainDispatcher.Invoke(new Action(() => {
        TerminalVideoStatus = e.Status;
      }));
    }

    /// <summary>
    /// An image timeout while living first tries a restart; if that yields terminal info, the new
    /// info is raised through TerminalInfoChangedWhileLiving and the rest is skipped. Otherwise the
    /// status decides the retry button: Success and StartLiving hide it, and any other status shows
    /// it only during a meeting. TerminalIsOffline also shows a hint with the enum name. For
    /// example, a timeout where RefreshTerminalLive returns null falls through and, in a meeting,
    /// shows the button.
    /// </summary>
    private void OnTerminalRefreshCaseHappened(object sender, RefreshStatus e) {
      IUIManager manager = AppManager.Instance.GetManager<IUIManager>();
      if (e == RefreshStatus.ImageTimeoutDuringLiving) {
        TerminalInfo newTerminalInfo = RefreshTerminalLive(false);
        if (newTerminalInfo != null) {
          TerminalInfoChangedWhileLiving?.Invoke(this, newTerminalInfo);
          return;
        }
      }

      if (e == RefreshStatus.TerminalIsOffline) {
        manager.ShowHintMessage(e.ToString());
      }

      if (e == RefreshStatus.Success || e == RefreshStatus.StartLiving) {
        IsTerminalRefreshVisible = false;
      } else {
        if (_meetingLiveManager.IsMeeting) {
          IsTerminalRefreshVisible = true;
        }
      }
    }

    /// <summary>
    /// Setting TerminalInfo to null turns IsLive off, which detaches the stream handlers.
    /// </summary>
    public void ClearTerminalInfo() {
      TerminalInfo = null;
      IsTerminalRefreshVisible = false;
    }

    /// <summary>
    /// 重新开启直播
    /// </summary>
    /// <param name="isManuallyRetry">是否点击“重试”按键导致</param>
    /// <returns></returns>
    public TerminalInfo RefreshTerminalLive(bool isManuallyRetry = false) {
      try {
        if (_terminalInfo == null) {
          Logger.WriteLineInfo("MeetingTerminalViewModel RefreshTerminalLive _terminalInfo == null");
          return null;
        }
        Logger.WriteLineInfo("MeetingTerminalViewModel RefreshTerminalLive start");
        // Only the id, description, live switches and protocol are copied, so the retry starts
        // from a fresh TerminalInfo rather than from the old object.
        TerminalInfo newTerminalInfo = new TerminalInfo() {
          Id = _terminalInfo.Id,
          Description = _terminalInfo.Description,
          TerminalLiveEnabled = _terminalInfo.TerminalLiveEnabled,
          CameraLiveEnabled = _terminalInfo.CameraLiveEnabled,
          TerminalLiveProtocol = _terminalInfo.TerminalLiveProtocol,
        };

        // Clearing first turns IsLive off, so the provider handlers are detached while the retry
        // runs. This includes the refresh handler that may have called this method.
        _platformManager.MainDispatcher.Invoke(new Action(() => {
          ClearTerminalInfo();
        }));

        // A failure other than UnknownError is shown to the user by its name, while UnknownError
        // is only logged. In both cases the retry button is shown.
        LiveStates resultStatus = _meetingLiveManager.RetryOpenTerminal(newTerminalInfo, isManuallyRetry: false);
        if (resultStatus != LiveStates.Success) {
          _platformManager.MainDispatcher.Invoke(new Action(() => {
            if (resultStatus != LiveStates.UnknownError) {
              _uiManager.ShowHintMessage($"{resultStatus}");
            } else {
              Alsaren.IUS.Common.Log.Logger.WriteLineError($"RetryOpenTerminal-resultStatus:{resultStatus}");
            }
            IsTerminalRefreshVisible = true;
          }));
          // Writing the field directly keeps the copy for a later retry without going through the
          // setter, so IsLive stays false and ChatSubscriberId does not change.
          _terminalInfo = newTerminalInfo;
          return newTerminalInfo;
        } else {
          // On success, the returned info comes from the consultation during a meeting, or
          // otherwise from the provider's current live terminal.
          if (_meetingLiveManager.IsMeeting)
            return _meetingLiveManager.ConsultationInfo.TerminalInfo;
          else
            return _meetingLiveManager.MeetingLiveVideoProvider.GetCurrentLivingTerminalInfo();
        }
      } catch (Exception e) {
        // Any exception yields null, which OnTerminalRefreshCaseHappened treats as no restart.
        Logger.WriteLineError($"Exception happened while retry {e}");
        return null;
      }
    }

    bool _isTerminalRefreshVisible;
    public bool IsTerminalRefreshVisible {
      get { return _isTerminalRefreshVisible; }
      set {
        if (_isTerminalRefreshVisible != value) {
          _isTerminalRefreshVisible = value;
          OnPropertyChanged(() => IsTerminalRefreshVisible);
        }
      }
    }

    public bool IsAppointment { get; set; } = false;
    public bool IsFenPing { get; set; } = false;

    /// <summary>
    /// Removes the same handlers that OnLiveChanged attaches, behind the same provider null check.
    /// </summary>
    protected virtual void OnLiveChanging() {
      if (_meetingLiveVideoProvider != null) {
        _meetingLiveVideoProvider.TerminalImageFrameArrived -= OnTerminalFrameDataReceived;
        _meetingLiveVideoProvider.TerminalCameraFrameArrived -= OnCameraFrameDataReceived;

        _meetingLiveVideoProvider.TerminalLiveStatusChanged -= OnTerminalLiveStatusChanged;
        _meetingLiveVideoProvider.CameraLiveStatusChanged -= OnCameraLiveStatusChanged;
        _meetingLiveVideoProvider.TerminalRefreshCaseHappened -= OnTerminalRefreshCaseHappened;

        _meetingLiveManager.MeetingInitiator.AcceptMeetingNotificationArrived -= OnAcceptMeetingNotificationArrived;
        _meetingLiveManager.MeetingRecipient.MeetingMemberNotificationArrived -= OnMeetingMemberNotificationArrived;
      }
    }

    private void OnCameraFrameDataReceived(object sender, VideoFrameData e) {
      CameraFrameDataReceived?.Invoke(sender, e);
    }

    /// <summary>
    /// The handlers attached in Initialize and the stream handlers are removed here.
    /// </summary>
    protected override void DoDispose() {
      _meetingLiveManager.RequestOpenTerminalSucceed -= OnRequestOpenTerminalSucceed;
      _chatLiveManager.InteractiveBoardInfoArrived -= OnInteractiveBoardInfoArrived;
      _chatLiveManager.ClearInteractiveBoardArrived -= OnClearInteractiveBoardArrived;
      _meetingLiveManager.MeetingInitiator.AcceptMeetingNotificationArrived -= OnConnected;
      _meetingLiveManager.MeetingRecipient.StartMeetingNotificationArrived -= OnStartMeetingNotificationArrived;
      // Also removes the stream handlers in case the view is still live.
      OnLiveChanging();

      base.DoDispose();
    }

    /// <summary>
    /// Peers are told to clear only when a member list exists and there is something to clear,
    /// meaning my board has JSON or other boards exist. My board, the other boards and the chat
    /// manager's stored boards are emptied in every case. For example, with isNotifyOthers false
    /// nothing is sent, but all three are still cleared.
    /// </summary>
    public void ClearInteractiveBoard(bool isNotifyOthers = true) {
      if (isNotifyOthers) {
        var members = _meetingLiveManager.ConsultationInfo.MeetingMemberInfos;
        if (members != null) {
          if (!string.IsNullOrEmpty(MyInteractiveBoard.JsonData) || (OtherInteractiveBoards != null && OtherInteractiveBoards.Any())) {
            ClearInteractiveBoardData clearBoardData = new ClearInteractiveBoardData() {
              UserIds = members.Select(x => x.Id).ToList(),
              ChatSubscriberId = ChatSubscriberId
            };
            _chatLiveManager.ClearInteractiveBoardData(clearBoardData);
          }
        }
      }

      MyInteractiveBoard.UpdateLocalData(string.Empty);
      OtherInteractiveBoards?.Clear();
      _chatLiveManager.InteractiveBoards?.Clear();
    }

    /// <summary>
    /// When the view becomes hidden, IsLive is announced again so that bindings read its current
    /// value.
    /// </summary>
    protected override void OnIsVisible() {
      base.OnIsVisible();
      if (!IsVisible) {
        OnPropertyChanged(() => IsLive);
      }
    }

    public bool isCamera;
  }
}

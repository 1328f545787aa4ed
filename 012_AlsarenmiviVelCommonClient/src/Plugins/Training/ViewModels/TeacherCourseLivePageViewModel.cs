/*
 * A teacher's live-course page that starts, leaves and finishes a course through
 * TrainingManager.TeacherLive, and brings one student into the stream through
 * TrainingTeacherChatLiveManager. Choosing a guest sends an invitation. The manager's events then
 * switch the page to pulling the guest's video, back to pushing the teacher's own stream, or clear
 * the choice when the guest rejects or disconnects. Shared flags such as IsPullCurrent, IsCalling
 * and IsCourseStarted decide which buttons show and whether leaving or finishing must first drop
 * the guest. UI-bound changes go through PlatformManager.MainDispatcher. Two small view models at
 * the end switch a terminal video previewer on and off.
 */
using Alsaren.IUS.Common.Client.Enums;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.Training;
using Alsaren.miviVel.Common.Client.Managers.Training;
using Alsaren.miviVel.Common.Client.Plugins.Training.Interfaces;
using Alsaren.miviVel.Protocol.Infrastructures;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.miviVel.Common.Client.Managers;
using System.Threading.Tasks;
using Alsaren.miviVel.Protocol.Infrastructures.Training;

namespace Alsaren.miviVel.Common.Client.Plugins.Training.ViewModels
{
    public class TeacherCourseLivePageViewModel : AbstractCourseTeacherPageViewModel, ITeacherCourseLivePageViewModel
    {
        private bool _isGuestOpen;
        /// <summary>
        /// A non-null value means an invitation to this guest is pending.
        /// </summary>
        private TrainingMember _selectedGuestMember;
        public TrainingTeacherChatLiveManager TeacherChatLiveManager { get; set; }

        /// <summary>
        /// Only a real change does anything, so assigning the same member twice sends one invite. A
        /// non-null value invites that member and sets IsCalling. Null only clears IsCalling, which
        /// is how the cancel, reject and disconnect handlers stop the calling state.
        /// </summary>
        public TrainingMember SelectedGuestMember
        {
            get => _selectedGuestMember;
            set
            {
                if (_selectedGuestMember != value)
                {
                    _selectedGuestMember = value;
                    // Observers are notified before the invite goes out.
                    OnPropertyChanged(() => SelectedGuestMember);
                    if (value != null)
                    {
                        TeacherChatLiveManager.OnInviteMember(value);
                        IsCalling = true;
                    }
                    else
                    {
                        IsCalling = false;
                    }
                }
            }
        }

        public bool IsGuestOpen
        {
            get
            {
                return _isGuestOpen;
            }
            set
            {
                _isGuestOpen = value;
                OnPropertyChanged(() => IsGuestOpen);
            }
        }
        /// <summary>
        /// 本课程下的所有同学
        /// </summary>
        public ObservableCollection<TrainingMember> TrainingGuestMembers { get; }

        /// <summary>
        /// Starts disabled and becomes enabled only when DoAfterPushAppStarted runs.
        /// </summary>
        public ButtonCommand StartLiveCommand { get;  }
        public ButtonCommand EndLiveCommand { get;  }
        public ButtonCommand CancelCommand { get;  set; }
        public ButtonCommand OpenGuestList { get;  set; }
       
        /// <summary>
        /// Runs on the main dispatcher because the command state is bound to the UI. Until this
        /// runs, the teacher cannot start the live course.
        /// </summary>
        protected override void DoAfterPushAppStarted()
        {
            PlatformManager.MainDispatcher.Invoke(() =>
            {
                StartLiveCommand.IsEnabled = true;
            });
        }

        protected override void OnDisConnection(object obj)
        {
            TeacherChatLiveManager.DisconnectCom();
        }

        /// <summary>
        /// Clearing the selection first resets IsCalling through the property setter. The manager
        /// then cancels the call.
        /// </summary>
        private void OnCancelLiveTalking(object obj)
        {
            SelectedGuestMember = null;
            TeacherChatLiveManager.CancelLiveTalking();
        }

        private void OnOpenGuestList(object obj)
        {
        }

        /// <summary>
        /// At start no guest stream is being pulled, and the guest-list button stays hidden until
        /// SetButtonVisibleStatus finds at least one guest.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            StartLiveCommand.IsEnabled = false;
            IsPullCurrent = false;
            StartLiveCommand.IsVisible = true;
            OpenGuestList.IsVisible = false;
            CameraAvailable = TrainingManager.TeacherLive.CheckCameraAvailable();
        }
        /// <summary>
        /// 对直播台进行初始化
        /// </summary>
        public async void SetTeacherChatLiveViewModel()
        {
            if (this.TrainingGuestMembers?.Count > 0)
            {
                this.TrainingGuestMembers.Clear();
            }
            List<AccountDetail> userList = await TrainingManager.FindCourseGuestAsync(TrainingManager.TeacherLive.CurrentCourse.Id);
            if (userList == null)
            {
                return;
            }
            PlatformManager.MainDispatcher.Invoke(() =>
            {
                foreach (AccountDetail user in userList)
                {
                    TrainingMember trainingMember = new TrainingMember();
                    trainingMember.MemberId = user.Id;
                    trainingMember.MemberSmallAvatar = user.SmallAvatar;
                    trainingMember.MemberName = user.Name;
                    trainingMember.TrainningRoleTypeInChatting = TrainningRoleTypeInChatting.TeacherJoinRoom;
                    this.TrainingGuestMembers.Add(trainingMember);
                }
            });
        }

        /// <summary>
        /// Start is shown only before the course starts, while Share Screen and End are shown only
        /// after. Example: started with 0 guests shows Share Screen and End, and hides Start and
        /// the guest list.
        /// </summary>
        protected override void SetButtonVisibleStatus()
        {
            PlatformManager.MainDispatcher.Invoke(() =>
            {
                StartLiveCommand.IsVisible = !IsCourseStarted;
                ShareScreenCommand.IsVisible = IsCourseStarted;
                if (this.TrainingGuestMembers?.Count > 0)
                {
                    OpenGuestList.IsVisible = true;
                }
                else
                {
                    OpenGuestList.IsVisible = false;
                }
                EndLiveCommand.IsVisible = IsCourseStarted;
            });
        }

        private void OnStartLive(object args)
        {
            StartCourse();
        }

        /// <summary>
        /// Failures are caught here because the method is async void and no caller can observe
        /// them. Only a Success result turns noise elimination on and marks the course started.
        /// IsBusy is cleared in every case.
        /// </summary>
        private async void StartCourse()
        {
            try
            {
                if ((await TrainingManager.TeacherLive.StartCourseAsync()).Result == CourseResult.Success)
                {
                    PlatformManager.DeviceManager.EliminateNoise();
                    IsCourseStarted = true;
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Start course {TrainingManager.TeacherLive.CurrentCourse?.Id} error {e}");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// While a guest's stream is pulled, the guest must be disconnected first. If DisconnectCom
        /// returns false, leaving stops here. After that, only OK in the confirmation dialog leaves
        /// the course.
        /// </summary>
        private void LeaveCourse()
        {
            if (IsPullCurrent && !TeacherChatLiveManager.DisconnectCom())
            {
                return;
            }
            if (UiManager.ShowMessageBox("Warning", "LeaveCourseWindowMsg", MessageBoxButtonEnum.OKCancel, UiManager.GetCachedPage(typeof(ITeacherCourseLivePageViewModel)))
                == MessageBoxResult.OK)
            {
                LeaveLiveCourse();
            }
        }

        /// <summary>
        /// Sends the leave request and clears CurrentCourse on a background task that is not
        /// awaited. The page therefore closes without waiting for the server, and the end log runs
        /// before that work completes.
        /// </summary>
        private void LeaveLiveCourse()
        {
            try
            {
                IsBusy = true;

                Logger.WriteLineInfo($"TeacherCourseLivePageViewModel LeaveLiveCourse Start");

                Task.Run(() =>
                {
                    TrainingManager.TeacherLeaveCourseAsync();
                    TrainingManager.TeacherLive.CurrentCourse = null;
                });
                
                Logger.WriteLineInfo($"TeacherCourseLivePageViewModel LeaveLiveCourse end");
                if (IsCalling)
                {
                    // A pending invitation is cancelled so the chat manager does not keep calling
                    // after the page closes.
                    OnCancelLiveTalking(null);
                }
                // Calls the base method directly; the override in this class would check the
                // course state and ask for confirmation again.
                base.OnClosedRequest();
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Leave course {TrainingManager.TeacherLive.CurrentCourse?.Id} error {e}");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Uses the same guest-disconnect rule as LeaveCourse. The early return still runs the
        /// finally block, so IsBusy is reset. The course is finished only after the dialog returns
        /// OK. On success any pending call is cancelled and the page closes.
        /// </summary>
        private async void OnFinishCourse(object args)
        {
            try
            {
                if (IsPullCurrent && !TeacherChatLiveManager.DisconnectCom())
                {
                    return;
                }

                IsBusy = true;
                if (UiManager.ShowMessageBox("Warning", "CloseCourseWindowMsg", MessageBoxButtonEnum.OKCancel, UiManager.GetCachedPage(typeof(ITeacherCourseLivePageViewModel)))
                    == MessageBoxResult.OK)
                {
                    var result = await TrainingManager.TeacherLive.FinishCourseAsync(TrainingManager.TeacherLive.CurrentCourse.Id);
                    if (result == CourseResult.Success)
                    {
                        Logger.WriteLineInfo("Start Close CoursePage.");
                        if (IsCalling)
                        {
                            OnCancelLiveTalking(null);
                        }
                        base.OnClosedRequest();
                        Logger.WriteLineInfo("End Close CoursePage.");
                    }
                    else
                    {
                        // Fail shows the "FinishCourseFailed" hint; any other result shows its
                        // enum name as the hint key.
                        UiManager.ShowHintMessage(result == CourseResult.Fail ? "FinishCourseFailed" : result.ToString());
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Finish course {TrainingManager.TeacherLive.CurrentCourse.Id} error {e}");
            }
            finally
            {
                Logger.WriteLineInfo("Finish CoursePage finally.");
                IsBusy = false;
            }
        }
        /// <summary>
        /// 当连线的时候触发,此事件来源于 TeacherChatLiveManager.CurrentClientStartPull;
        /// </summary>
        /// <param name="GuestTrainningPullUrl">要连线的同学的拉流地址</param>
        private void OnCurrentClientStartPull(string GuestTrainningPullUrl)
        {
            // The UI switches to pull mode first. The guest's name is then read while
            // SelectedGuestMember is still set, so the clear on the next line must come after it;
            // clearing also resets IsCalling.
            TeacherStartPull();
            OpenGuestList.Description = TeacherChatLiveManager.LimitMemberNameLength(SelectedGuestMember.MemberName);
            SelectedGuestMember = null;
            // The guest frame is pulled at the size the chat manager holds.
            TrainingManager.TeacherLive.StartPullGuestFrame(GuestTrainningPullUrl, TeacherChatLiveManager.GuestTrainingWidth, TeacherChatLiveManager.GuestTrainingHeight);
            PlatformManager.MainDispatcher.Invoke(() =>
            {
                this.DisconCommand.IsVisible = true;
                this.backgroundSettingPageViewModel?.BackgroundSettings.FirstOrDefault()?.SetBackBroundImage(true);
                this.backgroundSettingPageViewModel?.BackgroundSettings.LastOrDefault()?.SetBackBroundImage(true);
                this.cameraRegionSettingPageViewModel.SetCameraRegion(true);
            });
        }
        /// <summary>
        /// 当结束连线的时候触发,此事件来源于 TeacherChatLiveManager.CurrentClientStartPush
        /// </summary>
        private void OnCurrentClientStartPush()
        {
            // Each active share flag is first set false, then set again to whether the camera is
            // available. Sharing therefore resumes only when a camera can be used.
            TrainingManager.TeacherLive.StopPullGuestFrame();
            if (IsShareTerminal)
            {
                IsShareTerminal = false;
                IsShareTerminal = TrainingManager.TeacherLive.CheckCameraAvailable();
            }
            else if (IsShareScreen)
            {
                IsShareScreen = false;
                IsShareScreen = TrainingManager.TeacherLive.CheckCameraAvailable();
            }
        }
        /// <summary>
        /// 当发生了帐号顶替的时候， 结束掉所有的操作.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void OnConnectionReplacing(object sender, EventArgs e)
        {
            // After an account replacement, the course is left and CurrentCourse is cleared on a
            // background task that is awaited. The page then closes through the base method, which
            // skips the confirmation dialog.
            LeaveLiveCourse();
            await Task.Run(() =>
            {
                TrainingManager.TeacherLive.CurrentCourse = null;
            });
            
            base.OnClosedRequest();
        }
        /// <summary>
        /// 当同学拒绝对接时
        /// </summary>
        private void OnTrainingGuestReject()
        {
            //清除对当前客户端的选定
            SelectedGuestMember = null;
        }
        /// <summary>
        /// 当同学断开的时候， 并做相应的处理.
        /// </summary>
        private void OnDisconnectGuest()
        {
            // The teacher's own state is restored only if a guest was being pulled. The selection
            // is cleared either way.
            if (IsPullCurrent)
            {
                // IsShareCamera is set false and then true, so the camera share is switched off
                // and back on.
                IsShareCamera = false;
                IsPullCurrent = false;
                IsBigViewAvailable = false;
                IsShareCamera = true;
                PlatformManager.MainDispatcher.Invoke(() =>
                {
                    ShareScreenCommand.IsVisible = true;
                    // The guest-list button's description goes back to its original
                    // "ConnectingGuest" text, replacing the guest name set in
                    // OnCurrentClientStartPull.
                    OpenGuestList.Description = "ConnectingGuest";
                    this.DisconCommand.IsVisible = false;
                    this.backgroundSettingPageViewModel?.BackgroundSettings.FirstOrDefault()?.SetBackBroundImage(false);
                    this.backgroundSettingPageViewModel?.BackgroundSettings.LastOrDefault()?.SetBackBroundImage(false);
                    this.cameraRegionSettingPageViewModel.SetCameraRegion(false);
                });
                TrainingManager.TeacherLive.StopPullGuestFrame();
            }
            SelectedGuestMember = null;
        }
        /// <summary>
        /// Stays null until the image-setting page has been opened, which is why every use is
        /// null-conditional. A new instance replaces it each time that page opens.
        /// </summary>
        BackgroundSettingPageViewModel backgroundSettingPageViewModel;
        /// <summary>
        /// Created once in the constructor and reused each time the camera-region page opens.
        /// </summary>
        CameraRegionSettingPageViewModel cameraRegionSettingPageViewModel;
        protected override void OnShowImageSetting(object obj)
        {
            backgroundSettingPageViewModel = new BackgroundSettingPageViewModel();
            UiManager.ShowPage<IBackgroundSettingPageViewModel>(backgroundSettingPageViewModel, false, true);
        }
        protected override void OnShowCameraRegionSetting(object obj)
        {
            UiManager.ShowPage<ICameraRegionSettingPageViewModel>(cameraRegionSettingPageViewModel, false, true);
        }
        /// <summary>
        /// args must parse as an integer index into DeviceSettings; for example "1" selects the
        /// second entry. Text that is not a number makes int.Parse throw. Each call builds a new
        /// config page and subscribes OnCameraChanged to it.
        /// </summary>
        protected override void OnShowDeviceSetting(object args)
        {
            TeacherConfigPageViewModel teacherConfigPageViewModel = new TeacherConfigPageViewModel();
            teacherConfigPageViewModel.CameraChanged += OnCameraChanged;
            teacherConfigPageViewModel.SelectedSettingViewModel = teacherConfigPageViewModel.DeviceSettings[int.Parse(args.ToString())];
            UiManager.ShowPage<ITeacherConfigPageViewModel>(teacherConfigPageViewModel, false, true);
        }
        /// <summary>
        /// 当摄像头改变的时候触发.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCameraChanged(object sender, EventArgs e)
        {
            // The camera counts as available only if the device check passes, the camera is being
            // shared and the terminal is not.
            this.CameraAvailable = TrainingManager.TeacherLive.CheckCameraAvailable() && this.IsShareCamera && !this.IsShareTerminal; ;
        }

        /// <summary>
        /// Without a current course the request is ignored and the page stays open. A course that
        /// has not started closes directly. A started course goes through LeaveCourse, with its
        /// guest check and confirmation. Any exception is logged, not rethrown.
        /// </summary>
        protected override void OnClosedRequest()
        {
            try
            {
                if (TrainingManager.TeacherLive?.CurrentCourse == null)
                {
                    return;
                }
                if ((TrainingManager.TeacherLive?.CurrentCourse?.State ?? CourseState.NotStarted) != CourseState.Started)
                {
                    base.OnClosedRequest();
                }
                else
                {
                    LeaveCourse();
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"OnClosedRequest LeaveCourse. {e}");
            }
        }
        /// <summary>
        /// 学生被指定连线后，老师将自己的UI状态设置为相应的状态.
        /// </summary>
        private void TeacherStartPull()
        {
            // Share controls are hidden, and an active screen share is stopped, on the UI thread.
            // The pull flags are set afterwards, outside the dispatcher call.
            PlatformManager.MainDispatcher.Invoke(() =>
            {
                IsShareTerminal = false;
                IsShareCamera = false;
                ShareScreenCommand.IsVisible = false;
                if (IsShareScreen)
                {
                    StopShareScreenCommand.Execute(null);
                }
            });
            IsGuestOpen = false;
            IsBigViewAvailable = true;
            IsPullCurrent = true;
        }

        /// <summary>
        /// Returns whether sharing may go ahead. While a guest is pulled, the teacher must confirm
        /// returning to push mode; OK restarts the teacher's push and clears the pull flags, and
        /// Cancel returns false. When no guest is pulled it returns true without asking.
        /// </summary>
        protected override bool IsShareCourse()
        {
            if (IsPullCurrent)
            {
                if (UiManager.ShowMessageBox("Warning", "PlayCoursePush", MessageBoxButtonEnum.OKCancel, UiManager.GetCachedPage(typeof(ITeacherCourseLivePageViewModel)))
                    == MessageBoxResult.OK)
                {
                    TrainingManager.TrainingChatRoom.CurrentRoleStartPush(TrainningRoleTypeInChatting.TeacherJoinRoom);
                    IsShareCamera = false;
                    IsPullCurrent = false;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        protected override void OnCurrentCourseChanged()
        {
            // Only a course the user teaches sets up the page: course-detail updates, the title,
            // the live screen flag and the chat area.
            if (CurrentCourse != null && CurrentCourse.MyCourseRole == CourseRole.Teacher)
            {
                TrainingManager.CourseDetailUpdated += OnCourseDetailUpdated;
                Title = CurrentCourse.Name;
                TrainingManager.TeacherLive.Screen.IsLive = true;
                SetChatArea(CurrentCourse, TeacherChatLiveManager);
            }
        }
        /// <summary>
        /// Disposal first leaves the course, then disposes the chat manager and detaches this
        /// page's handlers.
        /// </summary>
        protected override void DoDispose()
        {
            LeaveLiveCourse();
            base.DoDispose();
            TeacherChatLiveManager?.Dispose();
            _miviVelClientManager.ConnectionReplacing -= OnConnectionReplacing;
            TeacherChatLiveManager.CurrentClientStartPull -= OnCurrentClientStartPull;
            TeacherChatLiveManager.CurrentClientStartPush -= OnCurrentClientStartPush;
            TeacherChatLiveManager.Disconnected -= OnDisconnectGuest;
        }

        readonly IvCloudClientManager _miviVelClientManager;

        /// <summary>
        /// Start stays disabled until the push app is reported started. End and the guest list stay
        /// hidden until SetButtonVisibleStatus shows them. The chat manager's events connect its
        /// call state to the handlers above.
        /// </summary>
        public TeacherCourseLivePageViewModel()
        {

            TeacherChatLiveManager = new TrainingTeacherChatLiveManager();
            this.TrainingGuestMembers = new ObservableCollection<TrainingMember>();
            _miviVelClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();
            _miviVelClientManager.ConnectionReplacing += OnConnectionReplacing;
            this.StartLiveCommand = new ButtonCommand(OnStartLive, "StartLive") { IsEnabled = false };
            this.EndLiveCommand = new ButtonCommand(OnFinishCourse, "EndLive") { IsVisible = false };
            this.OpenGuestList = new ButtonCommand(OnOpenGuestList, "ConnectingGuest") { IsVisible = false };
            this.CancelCommand = new ButtonCommand(OnCancelLiveTalking, "Cancel");
            TeacherChatLiveManager.CurrentClientStartPull += OnCurrentClientStartPull;
            TeacherChatLiveManager.CurrentClientStartPush += OnCurrentClientStartPush;
            TeacherChatLiveManager.Disconnected += OnDisconnectGuest;
            TeacherChatLiveManager.TrainingGuestReject += OnTrainingGuestReject;
            Description = TranslateHelper.Translate("WaitingForCourseAccepting");
            this.cameraRegionSettingPageViewModel = new CameraRegionSettingPageViewModel();
        }
    }

    public class TerminalOptionViewModel : BaseLivePreviewOptionViewModel
    {
        public TerminalOptionViewModel(IUS.Common.Setting.ConfigModel.Parameters.StringParameter parameter, IVideoPreviewer terminalLivePreviewer, bool isSmallClass = false) : base(parameter, terminalLivePreviewer, isSmallClass)
        {
            Description = "ChangeTerminalDescription";
        }

        /// <summary>
        /// Does nothing unless ChangeCommand is enabled. In that case it refreshes the terminal
        /// list, then turns the previewer on from a background thread. Errors are logged, and
        /// IsBusy and the end log run in every case.
        /// </summary>
        public override async void EnablePreview()
        {
            try
            {
                IsBusy = true;
                Logger.WriteLineInfo($"{this.GetType()} EnablePreview Start");
                if (ChangeCommand.IsEnabled)
                {
                    await AppManager.Instance.GetManager<IAccountManager>().RefreshTerminalsAsync(string.Empty);
                    await Task.Run(() =>
                    {
                        _videoPreviewer.IsActive = true;
                    });
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"{this.GetType()} EnablePreview ex: {ex}");
            }
            finally
            {
                IsBusy = false;
                Logger.WriteLineInfo($"{this.GetType()} EnablePreview End");
            }
        }

        /// <summary>
        /// Reports that terminal configuration is finished, on a background thread, with IsBusy
        /// held while it runs.
        /// </summary>
        public async void Finished()
        {
            try
            {
                IsBusy = true;
                await Task.Run(() =>
                {
                    AppManager.Instance.GetManager<ITrainingManager>().TeacherLive.ConfigFinished();
                });
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"{this.GetType()} DisablePreview ex: {ex}");
            }
            finally
            {
                IsBusy = false;
            }
        }
    }

    public class TerminalPreviewViewModel : BaseLivePreviewOptionViewModel
    {
        public TerminalPreviewViewModel(IUS.Common.Setting.ConfigModel.Parameters.StringParameter parameter, IVideoPreviewer terminalLivePreviewer) : base(parameter, terminalLivePreviewer, false)
        {
            Description = "ChangeTerminalDescription";
        }

        /// <summary>
        /// Turns the previewer on or off directly on the calling thread. Errors are logged with the
        /// requested state.
        /// </summary>
        public void Preview(bool preview)
        {
            try
            {
                IsBusy = true;
                _videoPreviewer.IsActive = preview;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Preview Camera Error:{preview},{ex}");
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}

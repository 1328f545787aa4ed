using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Common.Interfaces;
using Alsaren.miviVel.Common.Client.Managers;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Protocol.Infrastructures.Training;

namespace Alsaren.miviVel.Common.Client.Plugins.Training.ViewModels
{
    /// <summary>
    /// Base of a teacher's live course page: the course, the sharing state (camera, terminal,
    /// screen, guest video) and the page's setting commands.
    /// </summary>
    public abstract class AbstractCourseTeacherPageViewModel : ModalPageViewModel
    {
        private CourseInfo _currentCourse;
        private string _title;
        private bool _isCalling;
        private bool _isPullCurrent;
        private bool _cameraAvailable;
        private bool _isCourseStarted;
        private bool _isShareTerminal;
        private bool _isShareScreen;
        private bool _isShareCamera = true;
        private bool _isBigViewAvailable;

        /// <summary>
        /// Creates the page over the training manager.
        /// </summary>
        protected AbstractCourseTeacherPageViewModel()
        {
            TrainingManager = AppManager.Instance.GetManager<ITrainingManager>();
            PlatformManager = AppManager.Instance.GetManager<IPlatformManager>();
            UiManager = AppManager.Instance.GetManager<IUIManager>();
            ShareScreenCommand = new ButtonCommand(o => IsShareScreen = IsShareCourse(), "ShareScreen") { IsVisible = false };
            StopShareScreenCommand = new ButtonCommand(o => IsShareScreen = false, "StopShareScreen");
            DisconCommand = new ButtonCommand(OnDisConnection, "Disconnect") { IsVisible = false };
            ShowImageSettingCommand = new ButtonCommand(OnShowImageSetting, "ImageSetting");
            ShowCameraRegionSettingCommand = new ButtonCommand(OnShowCameraRegionSetting, "CameraRegionSetting");
            ShowDeviceSettingCommand = new ButtonCommand(OnShowDeviceSetting, "DeviceSetting");
        }

        /// <summary>Live courses.</summary>
        protected ITrainingManager TrainingManager { get; }

        /// <summary>The shell's platform.</summary>
        protected IPlatformManager PlatformManager { get; }

        /// <summary>The shell's UI.</summary>
        protected IUIManager UiManager { get; }

        /// <summary>Shares the screen.</summary>
        public ButtonCommand ShareScreenCommand { get; }

        /// <summary>Stops sharing the screen.</summary>
        public ButtonCommand StopShareScreenCommand { get; }

        /// <summary>Ends the guest's connection.</summary>
        public ButtonCommand DisconCommand { get; }

        /// <summary>Opens the background setting.</summary>
        public ButtonCommand ShowImageSettingCommand { get; }

        /// <summary>Opens the camera region setting.</summary>
        public ButtonCommand ShowCameraRegionSettingCommand { get; }

        /// <summary>Opens a device setting (its index the parameter).</summary>
        public ButtonCommand ShowDeviceSettingCommand { get; }

        /// <summary>The course taught; setting it runs <see cref="OnCurrentCourseChanged"/>.</summary>
        public CourseInfo CurrentCourse
        {
            get => _currentCourse;
            set
            {
                if (_currentCourse != value)
                {
                    _currentCourse = value;
                    OnCurrentCourseChanged();
                    OnPropertyChanged(() => CurrentCourse);
                }
            }
        }

        /// <summary>The page's title (the course's name).</summary>
        public string Title { get => _title; set { _title = value; OnPropertyChanged(() => Title); } }

        /// <summary>Whether a guest is being called.</summary>
        public bool IsCalling { get => _isCalling; set { _isCalling = value; OnPropertyChanged(() => IsCalling); } }

        /// <summary>Whether the guest's video is pulled.</summary>
        public bool IsPullCurrent { get => _isPullCurrent; set { _isPullCurrent = value; OnPropertyChanged(() => IsPullCurrent); } }

        /// <summary>Whether a camera can be shared.</summary>
        public bool CameraAvailable { get => _cameraAvailable; set { _cameraAvailable = value; OnPropertyChanged(() => CameraAvailable); } }

        /// <summary>Whether the course started; setting it updates the buttons.</summary>
        public bool IsCourseStarted { get => _isCourseStarted; set { _isCourseStarted = value; OnPropertyChanged(() => IsCourseStarted); SetButtonVisibleStatus(); } }

        /// <summary>Whether the terminal is shared.</summary>
        public bool IsShareTerminal { get => _isShareTerminal; set { _isShareTerminal = value; OnPropertyChanged(() => IsShareTerminal); } }

        /// <summary>Whether the screen is shared.</summary>
        public bool IsShareScreen { get => _isShareScreen; set { _isShareScreen = value; OnPropertyChanged(() => IsShareScreen); } }

        /// <summary>Whether the camera is shared.</summary>
        public bool IsShareCamera { get => _isShareCamera; set { _isShareCamera = value; OnPropertyChanged(() => IsShareCamera); } }

        /// <summary>Whether the guest's video can show large.</summary>
        public bool IsBigViewAvailable { get => _isBigViewAvailable; set { _isBigViewAvailable = value; OnPropertyChanged(() => IsBigViewAvailable); } }

        /// <summary>The chat area's manager shown with the course.</summary>
        public TrainingChatLiveBase ChatArea { get; private set; }

        /// <summary>Prepares the page for the course.</summary>
        public virtual void Initialize()
        {
            CurrentCourse = TrainingManager?.TeacherLive?.CurrentCourse;
        }

        /// <summary>Runs once the push program started.</summary>
        protected virtual void DoAfterPushAppStarted()
        {
        }

        /// <summary>Ends the guest's connection.</summary>
        protected virtual void OnDisConnection(object obj)
        {
        }

        /// <summary>Shows the buttons for the course's state.</summary>
        protected virtual void SetButtonVisibleStatus()
        {
        }

        /// <summary>Opens the background setting.</summary>
        protected virtual void OnShowImageSetting(object obj)
        {
        }

        /// <summary>Opens the camera region setting.</summary>
        protected virtual void OnShowCameraRegionSetting(object obj)
        {
        }

        /// <summary>Opens a device setting.</summary>
        protected virtual void OnShowDeviceSetting(object args)
        {
        }

        /// <summary>Whether the course's own video may be shared now.</summary>
        protected virtual bool IsShareCourse()
        {
            return true;
        }

        /// <summary>Follows the course taught changing.</summary>
        protected virtual void OnCurrentCourseChanged()
        {
        }

        /// <summary>Shows the course's chat area.</summary>
        protected void SetChatArea(CourseInfo course, TrainingChatLiveBase chatLive)
        {
            ChatArea = chatLive;
            OnPropertyChanged(() => ChatArea);
        }

        /// <summary>Follows the course's details changing.</summary>
        protected virtual void OnCourseDetailUpdated(object sender, CourseInfo course)
        {
            if (course != null && course.Id == CurrentCourse?.Id)
            {
                Title = course.Name;
            }
        }

        /// <summary>Leaves the course's detail updates.</summary>
        protected override void DoDispose()
        {
            if (TrainingManager != null)
            {
                TrainingManager.CourseDetailUpdated -= OnCourseDetailUpdated;
            }
            base.DoDispose();
        }
    }
}

/*
 * Shows a video exam from the current display channel, split into frame segments (cines) across
 * six displayer view models. The grid mode shows up to six segments per page, and full-screen mode
 * shows one segment per page. When the channel manager reports a new current channel,
 * OnDisplayChannelChanged works out the segment size and count, resets paging and loads the
 * displayers; each page then requests its frame downloads from the channel. One shared cine player
 * follows the active displayer's visual. Its frame events drive pausing at segment ends, moving to
 * neighbouring segments and drawing AI diagnosis results. UI state changes are marshalled through
 * the main dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using System.Windows.Threading;
using DicomDisplayPlugin.Common.Interfaces;
using DicomDisplayPlugin.Common.Models;
using DicomDisplayPlugin.DicomDisplayer;
using DicomDisplayPlugin.Manager;
using DicomDisplayPlugin.ViewModels.DicomMeasure.Areas;
using DicomDisplayPlugin.Managers;
using DicomDisplayPlugin.Managers.DicomMeasure;
using DisplayPlugin.Common.Managers.Interfaces;
using DisplayPlugin.Managers.Interfaces.Data;
using DisplayPlugin.Plugin.Extensions;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.IUS.Common.Log;
using Alsaren.miviVel.Common.Client.Plugins.DisplayPlugin.ViewModel;
using Alsaren.miviVel.Common.Client.Plugins.Lorvizo.ViewModels;
using Alsaren.miviVel.Common.Vid2;
using miviVel.Windows.Displayers.AlsarenDisplayer.ViewModels;
using Alsaren.miviVel.Protocol.Infrastructures.AIDiagnosis;

namespace DicomDisplayPlugin.ViewModels
{
    using Alsaren.miviVel.Displayers.Common;
    using Alsaren.miviVel.Protocol.Infrastructures;

    public class ThirdDicomMultiDisplayPanelViewModel : ViewModel
    {
        /// <summary>
        /// Gates the download-progress subscription made in OnIsActiveChanged.
        /// </summary>
        private bool _isActive;

        /// <summary>
        /// Number of segments the clip is divided into; at least 1 once a non-empty channel is
        /// loaded.
        /// </summary>
        private int _cineCount;

        /// <summary>
        /// Number of displayers created and the number of segments one grid page holds.
        /// </summary>
        private const int MaxPageSize = 6;

        /// <summary>
        /// Frame count copied from the channel on each channel change; bounds every segment range.
        /// </summary>
        private int _imageCount;

        /// <summary>
        /// Counts pages of six segments in grid mode, but single segments in full-screen mode;
        /// OnIsFullScreenChanged converts between the two meanings.
        /// </summary>
        private int _pageIndex;

        /// <summary>
        /// Frames per segment, computed as cine interval times frame rate.
        /// </summary>
        private int _pageFrameSize;

        /// <summary>
        /// Leftover frames at the clip's end that are folded into the last segment rather than
        /// forming their own segment; zero when the remainder became a segment of its own.
        /// </summary>
        private int _deltaFrames;

        private double _frameRate;

        private int _currentImageIndex;

        /// <summary>
        /// Last frame index handled by OnCurrentFrameChanged, used to tell forward from backward
        /// movement and wrap-around; also set to a segment's start when the active displayer or
        /// play state changes.
        /// </summary>
        private int _previousFrameIndex;

        private IVisual _activeVisual;

        private bool _isFullScreen;

         /// <summary>
         /// 6 in grid mode and 1 in full-screen mode; PageCount and the grid loops divide by it, so
         /// it must be updated before either is used after a mode switch.
         /// </summary>
         int _pageSize = MaxPageSize;

        private ThirdDicomImageDisplayerViewModel _activeDisplayer;

        /// <summary>
        /// Exam id of the last loaded channel; a different id (compared ignoring case) resets the
        /// active displayer and page.
        /// </summary>
        private string _previousTerminaDataId;

        /// <summary>
        /// Null until the first non-empty channel loads, so the first load always counts as an
        /// auto-divide mode change.
        /// </summary>
        private bool? _previousAutoDivide;

        private readonly IUiManager _uiManager;

        private IVidDisplayChannel _vidDisplayChannel;

        private readonly IDicomMeasureManager _dicomMeasureManager;

        private readonly IVidChannelManager _vidChannelManager;

        private readonly ISystemSettingManager _systemSettingManager;

        public ButtonCommand ClearCommand { get; }

        public ButtonCommand ClearAllCommand { get; }

        public ButtonCommand SaveCommand { get; }

        public ButtonCommand NextPageCommand { get; }

        public ButtonCommand PreviousPageCommand { get; }

        public ButtonCommand OutLineCommand { get; private set; }

        public ButtonCommand HideAIMarkersCommand { get; private set; }

        public ButtonCommand ShareCommand { get; private set; }

        public ButtonCommand QCScoreCommand { get; set; }

        /// <summary>
        /// Setting it true subscribes to channel download progress and false unsubscribes; the
        /// equality guard keeps the handler from being attached twice.
        /// </summary>
        public bool IsActive
        {
            get => _isActive;
            set
            {
                if (_isActive != value)
                {
                    _isActive = value;
                    OnIsActiveChanged();
                }
            }
        }

        /// <summary>
        /// One-based page number for display; raised whenever PageIndex changes.
        /// </summary>
        public int CurrentPage => _pageIndex + 1;

        /// <summary>
        /// Raises a change notification only for CurrentPage, since PageIndex itself is private.
        /// </summary>
        private int PageIndex
        {
            get => _pageIndex;
            set
            {
                if (_pageIndex != value)
                {
                    _pageIndex = value;
                    OnPropertyChanged(() => CurrentPage);
                }
            }
        }

        /// <summary>
        /// Moves the CurrentFrameChanged handler from the old visual's cine player to the new one,
        /// so only the active visual's frame changes reach OnCurrentFrameChanged.
        /// </summary>
        private IVisual ActiveVisual
        {
            get => _activeVisual;
            set
            {
                if (_activeVisual != value)
                {
                    if (_activeVisual != null)
                    {
                        if (_activeVisual.CinePlayer != null) _activeVisual.CinePlayer.CurrentFrameChanged -= OnCurrentFrameChanged;
                    }

                    _activeVisual = value;
                    if (_activeVisual != null)
                    {
                        if (_activeVisual.CinePlayer != null) _activeVisual.CinePlayer.CurrentFrameChanged += OnCurrentFrameChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Ceiling division of segments by page size. For example, 13 segments in grid mode give 13
        /// / 6 = 2 with remainder 1, so 3 pages; in full-screen mode they give 13 pages.
        /// </summary>
        public int PageCount => CineCount % _pageSize != 0 ? (CineCount / _pageSize) + 1 : CineCount / _pageSize;

        public IReadOnlyList<VidImageQuality> ImageQualities { get; private set; }

        public int CineCount
        {
            get => _cineCount;
            private set
            {
                if (_cineCount != value)
                {
                    _cineCount = value;
                    OnPropertyChanged(() => CineCount);
                }
            }
        }

        /// <summary>
        /// Leaving full-screen mode reloads the grid page with clearActiveDisplayerState false, so
        /// the displayer that was full screen stays active.
        /// </summary>
        public bool IsFullScreen
        {
            get => _isFullScreen;
            set
            {
                if (_isFullScreen != value)
                {
                    _isFullScreen = value;
                    OnPropertyChanged(() => IsFullScreen);
                    OnIsFullScreenChanged();
                    if (!_isFullScreen) OnPageIndexChanged(false);
                }
            }
        }

        public Command MouseWheelCommand { get; }

        /// <summary>
        /// Has no equality guard, so assigning the current displayer again reruns the changing and
        /// changed handlers; LoadDataByChannel relies on this to rebind the cine player after a
        /// reload.
        /// </summary>
        public ThirdDicomImageDisplayerViewModel ActiveDisplayer
        {
            get => _activeDisplayer;
            set
            {
                OnActiveDiasplayerChanging();
                _activeDisplayer = value;
                OnPropertyChanged(() => ActiveDisplayer);
                OnActiveDiasplayerChanged();
            }
        }

        public ICommand MouseDoubleClick { get; }

        /// <summary>
        /// Deactivates the outgoing displayer and detaches its AI description event. In full-screen
        /// mode it is also hidden, so only the incoming displayer is shown.
        /// </summary>
        private void OnActiveDiasplayerChanging()
        {
            if (_activeDisplayer != null)
            {
                _activeDisplayer.IsActive = false;
                _activeDisplayer.ChangeSizeCommand.IsVisible = false;
                _activeDisplayer.IsVisible = !IsFullScreen;
                _activeDisplayer.UpdateAIVaidDescription -= OnUpdateAIVaidDescription;
            }
        }

        public ThirdDicomCinePlayerViewModel CinePlayer { get; }

        public ThirdDicomCineProgressbarViewModel CineProgressbar { get; }

        public DicomMenusViewModel DicomMenus { get; }

        public IReadOnlyList<ThirdDicomImageDisplayerViewModel> Displayers { get; }

        /// <summary>
        /// The old channel is detached and disposed before the new one is stored, and the new one
        /// is then set up by OnDisplayChannelChanged.
        /// </summary>
        private IVidDisplayChannel VidDisplayChannel
        {
            get => _vidDisplayChannel;
            set
            {
                if (_vidDisplayChannel != value)
                {
                    OnDisplayChannelChanging();
                    _vidDisplayChannel = value;
                    OnDisplayChannelChanged();
                }
            }
        }

        private QCScrorePageViewModel _qCScrorePageViewModel;

        public QCScrorePageViewModel ScrorePageViewModel
        {
            get => _qCScrorePageViewModel;
            set
            {
                _qCScrorePageViewModel = value;
                OnPropertyChanged(() => ScrorePageViewModel);
            }
        }

        private bool _hasAIDiagnosis;

        private int _aiIndex;

        private bool _isShowOutLineCommandVisible;

        /// <summary>
        /// Entries are read by position, up to index 5, so any list that is read must have at least
        /// six entries or indexing throws.
        /// </summary>
        private List<bool> _permission = null;

        /// <summary>
        /// The panel takes a flag for whether AI diagnosis applies and an optional permission list
        /// that controls the quality-control button.
        /// </summary>
        public ThirdDicomMultiDisplayPanelViewModel(bool hasAIDiagnosis, List<bool> permission = null)
        {

            // Assigned before OnPermissionChanged is subscribed below, so this first assignment
            // does not run the permission handler.
            Permission = permission;
            ScrorePageViewModel = new QCScrorePageViewModel();
            ScrorePageViewModel.IsVisible = false;
            _uiManager = AppManager.Instance.GetManager<IUiManager>();
            _systemSettingManager = AppManager.Instance.GetManager<ISystemSettingManager>();
            _dicomMeasureManager = AppManager.Instance.GetManager<IDicomMeasureManager>();

            ClearCommand = new ButtonCommand(ClearExecute, "Clear");
            ClearAllCommand = new ButtonCommand(ClearAllExecute, "ClearAll");
            SaveCommand = new ButtonCommand(SaveExecute, "Save");
            NextPageCommand = new ButtonCommand(NextPageExecute, "NextPage");
            PreviousPageCommand = new ButtonCommand(PreviousPage, "PreviousPage");
            MouseDoubleClick = new ButtonCommand(ExecuteMouseDoubleClick, "MouseDoubleClick");
            MouseWheelCommand = new ButtonCommand(OnMouseWheelCommandExecute, "MouseWheel");
            ShareCommand = new ButtonCommand(OnShareCommand, "Share");
            _hasAIDiagnosis = hasAIDiagnosis;
            OnPermissionChanged += ThirdDicomMultiDisplayPanelViewModel_OnPermissionChanged;
            // Starts hidden; ShowAIInfo and OnPlayCommandChanged show it once AI results allow.
            HideAIMarkersCommand = new ButtonCommand(OnHideAIMarkers, "HideAIMarkers")
            {
                IsVisible = false
            };
            // QCScoreCommand is only created when a permission list is given. With entries 0 and 4
            // both true it is created visible; otherwise it gets the other description and the
            // button's default visibility.
            if (permission != null)
            {
                if (permission[0] && permission[4])
                {
                    QCScoreCommand = new ButtonCommand(OnClickQCScore, "QCScore")
                    {
                        IsVisible = true
                    };
                }
                else
                {
                    QCScoreCommand = new ButtonCommand(OnClickQCScore, "QualityControlleInfo");
                }
            }

            // The six displayers are created once, with slot indices 0 to 5, and reused for every
            // page; _pageSize is still MaxPageSize here.
            var displayers = new List<ThirdDicomImageDisplayerViewModel>();
            for (var i = 0; i < _pageSize; i++)
            {
                var displayer = new ThirdDicomImageDisplayerViewModel(i);
                // A resize request from any displayer toggles full-screen mode exactly as a
                // double-click does.
                displayer.ChangeSizeRequested += (sender, e) => ExecuteMouseDoubleClick(null);
                displayers.Add(displayer);
            }
            Displayers = displayers.AsReadOnly();
            CinePlayer = new ThirdDicomCinePlayerViewModel();
            CinePlayer.PlayCommandChanged += OnPlayCommandChanged;
            CinePlayer.ShowImageAIInfo += OnShowAIInfo;
            _vidChannelManager = AppManager.Instance.GetManager<IVidChannelManager>();
            // The channel change event starts all loading; nothing is displayed until the channel
            // manager raises it.
            _vidChannelManager.CurrentDisplayChannelChanged += OnCurrentDisplayChannelChanged;
            CineProgressbar = new ThirdDicomCineProgressbarViewModel();

            DicomMenus = new DicomMenusViewModel(this);
        }

        public event EventHandler OnPermissionChanged;

        /// <summary>
        /// Every assignment raises OnPermissionChanged, even when the same list is set again.
        /// </summary>
        public List<bool> Permission
        {
            get { return _permission; }
            set
            {
                _permission = value;
                OnPermissionChanged?.Invoke(this, null);
            }
        }

        /// <summary>
        /// Entry 4 chooses the button description and entry 5 its visibility. This assumes
        /// QCScoreCommand was created, which happens only when the constructor received a
        /// permission list.
        /// </summary>
        private void ThirdDicomMultiDisplayPanelViewModel_OnPermissionChanged(object sender, EventArgs e)
        {
            if (Permission[4])
            {
                this.QCScoreCommand.Description = "QCScore";
            }
            else if (!Permission[4])
            {
                this.QCScoreCommand.Description = "QualityControlleInfo";
            }
            this.QCScoreCommand.IsVisible = Permission[5];
        }

        /// <summary>
        /// Reloads the quality-control list for the current channel before deciding what to show.
        /// With entries 0 and 3 the page always opens, and the text box appears only when there are
        /// no records yet. Otherwise the text box stays collapsed and the page opens only if
        /// records exist. Nothing happens without a channel.
        /// </summary>
        private async void OnClickQCScore(object obj)
        {
            if (VidDisplayChannel != null)
            {
                ScrorePageViewModel.LoadOpinionIntoTextbox = false;
                ScrorePageViewModel.Initialize(this.VidDisplayChannel);
                ScrorePageViewModel.refreshQCList();
                if (Permission != null)
                {
                    if (Permission[0] && Permission[3])
                    {
                        ScrorePageViewModel.IsVisible = true;
                        if (ScrorePageViewModel.QCRecords.Count <= 0)
                        {
                            ScrorePageViewModel.IfShowTextBox = "Visible";
                        }
                        else
                        {
                            ScrorePageViewModel.IfShowTextBox = "Collapsed";
                        }
                    }
                    else
                    {
                        ScrorePageViewModel.IfShowTextBox = "Collapsed";
                        if (ScrorePageViewModel.QCRecords.Count <= 0)
                        {
                            ScrorePageViewModel.IsVisible = false;
                        }
                        else
                        {
                            ScrorePageViewModel.IsVisible = true;
                        }
                    }
                }


            }

        }

        /// <summary>
        /// The description doubles as the toggle state: it flips between the two strings. IsHideAI
        /// is set to the opposite of whether the old description was HideAIMarkers, and the outline
        /// is then redrawn on the UI thread.
        /// </summary>
        private void OnHideAIMarkers(object obj)
        {
            try
            {
                var isHide = HideAIMarkersCommand.Description.Equals("HideAIMarkers");
                HideAIMarkersCommand.Description = isHide ? "ShowAIMarkers" : "HideAIMarkers";
                try
                {
                    if (ActiveDisplayer != null)
                    {
                        _uiManager.MainDispatcher.Invoke(() =>
                        {
                            ActiveDisplayer.IsHideAI = !isHide;
                            ActiveDisplayer.ChangeOutLine();
                        });
                    }
                }
                catch (Exception exception)
                {
                    Logger.WriteLineError($"HideAIMarkersCommand error:{exception}");
                }
            }
            catch (Exception exception)
            {
                Logger.WriteLineError($"HideAIMarkers error:{exception}");
            }
        }

        /// <summary>
        /// Flips the description between the two strings and redraws the active displayer's outline
        /// on the UI thread; with no active displayer nothing changes.
        /// </summary>
        private void OnOutLine(object obj)
        {
            try
            {
                if (ActiveDisplayer != null)
                {
                    OutLineCommand.Description = OutLineCommand.Description.Equals("OutLine") ? "Rectangle" : "OutLine";
                    _uiManager.MainDispatcher.Invoke(() =>
                    {
                        ActiveDisplayer.ChangeOutLine();
                    });
                }
            }
            catch (Exception exception)
            {
                Logger.WriteLineError($"OutLine error:{exception}");
            }
        }

        /// <summary>
        /// Any exception, including one raised when no channel or exam data is present, is logged
        /// rather than rethrown.
        /// </summary>
        private void OnShareCommand(object obj)
        {
            try
            {
                _vidChannelManager.Share.Invoke(_vidDisplayChannel.ExamData.FileToken, _vidDisplayChannel.ExamData.IsMovie);
            }
            catch (Exception exception)
            {
                Logger.WriteLineError($"OnSelectedImageQualityChanged ex:{exception}");
            }
        }

        /// <summary>
        /// Loads the displayers for the current mode. A single-cine clip gives displayer 0 the
        /// whole range from 0 to _imageCount - 1 and closes the other five. Full-screen mode loads
        /// only the current segment. Grid mode reloads the page and then reassigns the active
        /// displayer so its cine binding is refreshed.
        /// </summary>
        private void LoadDataByChannel()
        {
            if (CineCount <= 1 && _imageCount > 0)
            {
                if (_vidDisplayChannel != null) Displayers[0].LoadDataByChannel(_vidDisplayChannel, 0, _imageCount - 1, true);

                for (var i = 1; i < MaxPageSize; i++)
                {
                    var i1 = i;
                    _uiManager.MainDispatcher.Invoke(() =>
                    {
                        Displayers[i1].Close();
                    });
                }
            }
            else if (IsFullScreen && _imageCount > 0)
            {
                _uiManager.MainDispatcher.Invoke(UpdatePageCommandButtonVisibility);
                // For example, with 60 frames per segment, 200 frames and PageIndex 3, start is
                // 180 and end 239 is clamped to 199. Segment 3 uses slot 3 % 6 = 3.
                var start = PageIndex * _pageFrameSize;
                var end = start + _pageFrameSize - 1;
                if (end >= _imageCount - 1) end = _imageCount - 1;
                if (_vidDisplayChannel != null)
                {
                    var displayer = Displayers[PageIndex % MaxPageSize];
                    displayer.LoadDataByChannel(_vidDisplayChannel, start, end, true);
                    ActiveDisplayer = displayer;
                }
            }
            else
            {
                OnPageIndexChanged(false);
                if (_activeDisplayer != null) ActiveDisplayer = _activeDisplayer;
            }
        }

        /// <summary>
        /// Returns playback and paging to an empty state, used when the new channel is null or has
        /// no images. Clearing ActiveVisual and ActiveDisplayer detaches the frame handler and
        /// deactivates the old displayer.
        /// </summary>
        private void ResetView()
        {
            _uiManager.MainDispatcher.Invoke(() =>
            {
                PageIndex = 0;
                DisplayPluginImageStorager.Instance.Index = 0;
                _previousFrameIndex = 0;
                CinePlayer.ShowBufferPanel = false;
                ActiveVisual = null;
                ActiveDisplayer = null;
                CinePlayer.PauseCommand.Execute(null);
                CinePlayer.Start = 0;
                CinePlayer.End = 0;
                CinePlayer.Progress = 0;
                CineProgressbar.IsVisible = false;
                CinePlayer.IsVisible = false;
                _currentImageIndex = 0;
                OnIsFullScreenChanged();
            });
        }

        /// <summary>
        /// Page buttons are hidden for a single cine. Otherwise each shows only when a page exists
        /// in its direction; for example, on page index 2 of 3 only Previous is visible.
        /// </summary>
        private void UpdatePageCommandButtonVisibility()
        {
            if (CineCount <= 1)
            {
                PreviousPageCommand.IsVisible = false;
                NextPageCommand.IsVisible = false;
                return;
            }

            PreviousPageCommand.IsVisible = _pageIndex > 0;
            NextPageCommand.IsVisible = _pageIndex < (PageCount - 1);
        }

        /// <summary>
        /// Returns true whenever an active visual with a cine player exists, even if the setting
        /// keeps it from playing; returns false while the progress bar is being dragged. forcePlay
        /// starts playback regardless of the AutoPlayCine setting.
        /// </summary>
        private bool PlayIfAutoPalayCineEnabled(bool forcePlay = false)
        {
            if (CinePlayer.IsDraggingProgressBar)
            {
                return false;
            }

            if (_activeDisplayer != null && ActiveVisual != null && ActiveVisual.CinePlayer != null)
            {
                var cinePlayer = (ThirdDicomCinePlayer)ActiveVisual.CinePlayer;
                if (_systemSettingManager.AutoPlayCine || forcePlay)
                {
                    cinePlayer.AutoPlay();
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Used when playback wraps from the end to frame 0: turns back to page 0 when needed and
        /// makes displayer 0 active.
        /// </summary>
        private void ForceToFirstScanImage()
        {
            if (_pageIndex > 0)
            {
                CinePlayer.PauseCommand.Execute(null);
                PageIndex = 0;
                OnPageIndexChanged();
            }

            ActiveDisplayer = Displayers[0];
        }

        /// <summary>
        /// Turns to the last page, pausing and reloading only when not already there, then selects
        /// the last segment's slot. In grid mode the page reload clears the active displayer before
        /// this reassigns it.
        /// </summary>
        private void ForceToLastScanImage()
        {
            if (_pageIndex < (PageCount - 1))
            {
                CinePlayer.PauseCommand.Execute(null);
                PageIndex = this.PageCount - 1;
                OnPageIndexChanged();
            }

            // The last segment's displayer slot, which is the last segment index modulo the grid
            // page size in both grid and full-screen modes.
            var lastActiveDisplayerIndex = (CineCount - 1) % MaxPageSize;
            ActiveDisplayer = Displayers[lastActiveDisplayerIndex];
        }

        /// <summary>
        /// Pauses the shared player, then moves back one page and reloads it; on the first page
        /// nothing happens.
        /// </summary>
        private void PreviousPage(object obj)
        {
            var oldPageIndex = _pageIndex;
            if (oldPageIndex > 0)
            {
                CinePlayer.PauseCommand.Execute(null);
                PageIndex = oldPageIndex - 1;
                OnPageIndexChanged();
            }
        }

        /// <summary>
        /// Mirror of PreviousPage: pauses, advances one page and reloads it, and does nothing on
        /// the last page.
        /// </summary>
        private void NextPageExecute(object obj)
        {
            var oldPageIndex = _pageIndex;
            if (oldPageIndex < (PageCount - 1))
            {
                CinePlayer.PauseCommand.Execute(null);
                PageIndex = oldPageIndex + 1;
                OnPageIndexChanged();
            }
        }

        /// <summary>
        /// Without an active displayer it only shows a hint. Otherwise it pauses playback and
        /// stores through the storager, whose Index and CurrentExamData are kept current by
        /// OnCurrentFrameChanged and OnActiveDiasplayerChanged.
        /// </summary>
        private void SaveExecute(object obj)
        {
            if (ActiveDisplayer == null)
            {
                var uiManager = AppManager.Instance.GetManager<IUiManager>();
                uiManager.ShowHintMessage("SelectOneImage");
            }
            else
            {
                CinePlayer.ActiveVisual?.CinePlayer?.Pause();
                DisplayPluginImageStorager.Instance.Store();
            }
        }

        /// <summary>
        /// Makes the same Undo(true) call that OnCurrentFrameChanged makes on every frame change.
        /// </summary>
        private void ClearAllExecute(object param)
        {
            _dicomMeasureManager.Undo(true);
        }

        private void ClearExecute(object param)
        {
            _dicomMeasureManager.Undo();
        }

        private void OnIsActiveChanged()
        {
            if (IsActive)
            {
                _vidChannelManager.DownloadProgressChanged += OnDownloadProgressChanged;
            }
            else
            {
                _vidChannelManager.DownloadProgressChanged -= OnDownloadProgressChanged;
            }
        }

        /// <summary>
        /// Hides the quality-control page and swaps in the manager's current channel, which
        /// triggers the full reload. The DICOM menus are shown only when the new channel carries
        /// exam data.
        /// </summary>
        private void OnCurrentDisplayChannelChanged(object sender, EventArgs eventArgs)
        {
            ScrorePageViewModel.IsVisible = false;
            var currentDisplayChannel = _vidChannelManager.CurrentDisplayChannel;
            VidDisplayChannel = currentDisplayChannel;
            DicomMenus.IsVisible = VidDisplayChannel?.ExamData != null;
        }

        /// <summary>
        /// Forwards the percentage to the player; once the download reaches 100 it tries auto-play
        /// on the active visual.
        /// </summary>
        private void OnDownloadProgressChanged(object sender, double e)
        {
            CinePlayer.DownloadProgress = e;
            if (e >= 100)
            {
                PlayIfAutoPalayCineEnabled();
            }
        }

        /// <summary>
        /// Runs on every frame change of the active visual's cine player. It handles wrap-around
        /// and jumps, segment-end pausing and moving between segments in Continuous mode, then
        /// records the frame and refreshes the AI overlay.
        /// </summary>
        private void OnCurrentFrameChanged(object sender, EventArgs e)
        {
            // Measurements are cleared on every frame, so drawn measurements never carry over to
            // another frame.
            _dicomMeasureManager.Undo(true);
            var cinePlayMode = _systemSettingManager.CinePlayMode;
            var currentDisplayChannel = _vidChannelManager.CurrentDisplayChannel;
            // With no channel or active displayer the handler returns early, and
            // _previousFrameIndex is not updated.
            if (currentDisplayChannel == null || _activeDisplayer == null)
            {
                return;
            }

            var rdCinePlayer = (ThirdDicomCinePlayer)sender;
            var currentFrameIndex = rdCinePlayer.CurrentFrame.Index;
            // When _currentImageIndex is neither 0 nor the image count and is less than one frame
            // rate's worth of frames ahead of the current frame, playback pauses. A 2 s timer then
            // polls and resumes once the gap exceeds two frame rates, for example more than 60
            // frames at 30 fps, or the index reaches the image count.
            if (_currentImageIndex != 0 && _currentImageIndex != currentDisplayChannel.ImageCount &&
                _currentImageIndex - currentFrameIndex < _frameRate)
            {
                rdCinePlayer.AutoPause();
                var stoppedIndex = currentFrameIndex;
                var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(2000) };
                timer.Tick += (o, args) =>
                {
                    if (_currentImageIndex - stoppedIndex > _frameRate * 2 || _currentImageIndex >= currentDisplayChannel.ImageCount)
                    {
                        timer.Stop();
                        rdCinePlayer.AutoPlay();
                    }
                };
                timer.Start();
            }

            // Frame 0 after a frame above 1 means playback wrapped past the end. Loop mode lets it
            // continue, and other modes go back to the first segment.
            if (currentFrameIndex == 0 && _previousFrameIndex > 1)
            {
                if (cinePlayMode != VidCinePlayMode.Loop)
                {
                    ForceToFirstScanImage();
                }
            }
            else if (currentFrameIndex == currentDisplayChannel.ImageCount - 1 && _previousFrameIndex < currentDisplayChannel.ImageCount - 2)
            {
                ForceToLastScanImage();
            }
            else if (_previousFrameIndex < currentFrameIndex
                     || (_previousFrameIndex == currentFrameIndex && rdCinePlayer.State == ThirdDicomCinePlayerState.ManualPlay)
                     || _systemSettingManager.AutoPlayCine)
            {
                // At the segment end, Pause mode stops playback. Continuous mode stops it and
                // moves to the next segment, unless this is the last frame of the whole clip.
                if (currentFrameIndex >= _activeDisplayer.EndFrameIndex)
                {
                    if (cinePlayMode == VidCinePlayMode.Pause)
                    {
                        rdCinePlayer.AutoPause();
                    }
                    else if (cinePlayMode == VidCinePlayMode.Continuous && ActiveVisual != null)
                    {
                        rdCinePlayer.AutoPause();
                        if (ActiveDisplayer != null && currentFrameIndex != currentDisplayChannel.ImageCount - 1)
                        {
                            // In full-screen mode, NextPage loads the next segment into slot page
                            // % 6 and activates it; nextIndex then wraps from 6 to 0 to match. For
                            // example, leaving page 5 on slot 5 lands on page 6 and slot 0.
                            var nextIndex = Displayers.ToList().IndexOf(ActiveDisplayer) + 1;
                            if (IsFullScreen)
                            {
                                NextPageCommand.Execute(null);
                                if (nextIndex == MaxPageSize)
                                {
                                    nextIndex %= MaxPageSize;
                                }

                                if (nextIndex >= 0 && nextIndex < MaxPageSize)
                                {
                                    ActiveDisplayer = Displayers[nextIndex];
                                    ActiveDisplayer.ResetCurrentFrame(_vidDisplayChannel);
                                    PlayIfAutoPalayCineEnabled(true);
                                }
                            }
                            else
                            {
                                // In grid mode, the last slot on a page turns the page and
                                // continues at slot 0; for example, slot 5 gives nextIndex 6,
                                // which turns the page and becomes 0.
                                if (nextIndex == _pageSize)
                                {
                                    NextPageCommand.Execute(null);
                                    nextIndex %= _pageSize;
                                }

                                if (nextIndex >= 0 && nextIndex < _pageSize)
                                {
                                    // The new segment restarts at its first frame and plays even
                                    // when AutoPlayCine is off.
                                    ActiveDisplayer = Displayers[nextIndex];
                                    ActiveDisplayer.ResetCurrentFrame(_vidDisplayChannel);
                                    PlayIfAutoPalayCineEnabled(true);
                                }
                            }
                        }
                    }
                }
                else if (_systemSettingManager.AutoPlayCine && currentFrameIndex < _activeDisplayer.StartFrameIndex - 1 &&
                         cinePlayMode == VidCinePlayMode.Continuous && ActiveDisplayer != null && currentFrameIndex != 0)
                {
                    rdCinePlayer.AutoPause();
                    var previousIndex = Displayers.ToList().IndexOf(ActiveDisplayer) - 1;
                    if (IsFullScreen)
                    {
                        PreviousPageCommand.Execute(null);
                        if (previousIndex >= 0 && previousIndex < MaxPageSize)
                        {
                            ActiveDisplayer = Displayers[previousIndex];
                        }
                    }
                    else
                    {
                        // On grid slot 0 of a later page, playback turns back a page and continues
                        // from slot 5; on page 0 slot 0 nothing is selected.
                        if (PageIndex > 0 && previousIndex == -1)
                        {
                            PreviousPageCommand.Execute(null);
                            previousIndex = _pageSize - 1;
                        }

                        if (previousIndex >= 0 && previousIndex < _pageSize)
                        {
                            ActiveDisplayer = Displayers[previousIndex];
                        }
                    }
                }
            }
            else if (currentFrameIndex < _activeDisplayer.StartFrameIndex
                     || (currentFrameIndex == _activeDisplayer.StartFrameIndex && rdCinePlayer.State == ThirdDicomCinePlayerState.ManualPlay))
            {
                if (cinePlayMode == VidCinePlayMode.Continuous && ActiveVisual != null)
                {
                    rdCinePlayer.AutoPause();
                    if (ActiveDisplayer != null && currentFrameIndex != 0)
                    {
                        var previousIndex = Displayers.ToList().IndexOf(ActiveDisplayer) - 1;
                        if (IsFullScreen)
                        {
                            PreviousPageCommand.Execute(null);
                            if (previousIndex >= 0 && previousIndex < MaxPageSize)
                            {
                                ActiveDisplayer = Displayers[previousIndex];
                            }
                        }
                        else
                        {
                            if (PageIndex > 0 && previousIndex == -1)
                            {
                                PreviousPageCommand.Execute(null);
                                previousIndex = _pageSize - 1;
                            }

                            if (previousIndex >= 0 && previousIndex < _pageSize)
                            {
                                ActiveDisplayer = Displayers[previousIndex];
                            }
                        }
                    }
                }
            }

            // The frame is recorded for the next comparison and for SaveExecute's storager, then
            // the AI overlay is refreshed for it.
            _previousFrameIndex = currentFrameIndex;
            DisplayPluginImageStorager.Instance.Index = currentFrameIndex;
            ShowAIInfo(rdCinePlayer, currentFrameIndex);
        }

        #region AI diagnostic
        /// <summary>
        /// Applies an AI frame index left pending by UpdateAIIndex once a channel has loaded: it
        /// updates the outline flag, jumps the player there and clears the pending index to -1.
        /// </summary>
        private void SkipToAI()
        {
            try
            {
                if (_imageCount > 0 && CinePlayer != null && CinePlayer.IsVisible && CanShowAIRelevantUI())
                {
                    _uiManager.MainDispatcher.Invoke(() =>
                    {
                        CheckOutLineButton(_aiIndex);
                        CinePlayer.SkipToImage(_aiIndex);
                        _aiIndex = -1;
                    });
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError("Skip to AI Fail," + e);
            }
        }

        /// <summary>
        /// Jumps straight to the AI frame when the id matches the current exam and the player is
        /// ready. Otherwise the index stays pending for SkipToAI. OnDisplayChannelChanged only
        /// replays pending values above zero, so a pending index of 0 is not replayed.
        /// </summary>
        public void UpdateAIIndex(int aiIndex, string examDataId)
        {
            try
            {
                if (string.IsNullOrEmpty(examDataId)) return;
                if (CinePlayer != null && aiIndex >= 0)
                {
                    _aiIndex = aiIndex;
                    var vidDisplayChannel = _vidChannelManager.CurrentDisplayChannel;
                    if (vidDisplayChannel?.ExamData == null) return;
                    if (vidDisplayChannel.ExamData.Id == examDataId && _imageCount > 0 && CinePlayer.IsVisible &&
                        CinePlayer.ActiveVisual != null && CanShowAIRelevantUI())
                    {
                        CheckOutLineButton(aiIndex);
                        _uiManager.MainDispatcher.Invoke(() =>
                        {
                            CinePlayer.SkipToImage(aiIndex);
                        });
                        _aiIndex = -1;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError("Update AI Index Fail," + e);
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "<Pending>")]
        private void CheckOutLineButton(int aiIndex)
        {
            var vidDisplayChannel = _vidChannelManager.CurrentDisplayChannel;
            if (vidDisplayChannel?.ExamData != null && vidDisplayChannel.ExamData.AIDiagResults != null)
            {
                var aiResut = vidDisplayChannel.ExamData.AIDiagResults.FirstOrDefault(a => a.Index == aiIndex);
                if (aiResut != null)
                {
                    _isShowOutLineCommandVisible = ContainsValidLesion(aiResut);
                }
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "<Pending>")]
        private void ShowAIInfo(ThirdDicomCinePlayer rdCinePlayer = null, int currentFrameIndex = 0)
        {
            try
            {
                if (CanShowAIRelevantUI())
                {
                    if (ActiveDisplayer != null)
                    {
                        var vidDisplayChannel = _vidChannelManager.CurrentDisplayChannel;
                        if (vidDisplayChannel == null)
                        {
                            return;
                        }

                        var examData = vidDisplayChannel.ExamData;
                        if (examData != null && examData.AIDiagnosisStatus > 0 && examData.AIDiagResults != null)
                        {
                            var aiResut = vidDisplayChannel.ExamData.AIDiagResults.FirstOrDefault(a => a.Index == currentFrameIndex);
                            if (aiResut != null)
                            {
                                _isShowOutLineCommandVisible = ContainsValidLesion(aiResut);
                                // On the first frame, the markers are hidden, the hide button is
                                // reset and hidden, and the shared AI panel's size and put-away
                                // description are reset.
                                if (currentFrameIndex == 0)
                                {
                                    HideAIMarkersCommand.IsVisible = false;
                                    HideAIMarkersCommand.Description = "HideAIMarkers";
                                    if (ActiveDisplayer != null)
                                    {
                                        _uiManager.MainDispatcher.Invoke(() =>
                                        {
                                            ActiveDisplayer.IsHideAI = true;
                                        });
                                    }

                                    var aiViewModel = VAidDiagnosisViewModel.GetInstance();
                                    aiViewModel.VAidDiagWidth = "220";
                                    aiViewModel.VAidDiagHeight = "Auto";
                                    aiViewModel.PutAwayCommand.Description = "<<";
                                }

                                // The hide-markers button is shown once playback reaches the
                                // clip's last frame.
                                if (currentFrameIndex == vidDisplayChannel.ImageCount - 1 && CanShowAIRelevantUI())
                                {
                                    HideAIMarkersCommand.IsVisible = true;
                                }

                                if (ActiveDisplayer.HasVisual)
                                {
                                    // The frame's bytes are decoded into an image for drawing.
                                    // Missing, empty or undecodable data skips drawing without
                                    // clearing an earlier rectangle.
                                    var bytes = vidDisplayChannel.GetImageData(currentFrameIndex);
                                    if (bytes != null && bytes.Length != 0)
                                    {
                                        var alsarenImage = AlsarenImage.FromBytes(bytes);
                                        if (alsarenImage != null && alsarenImage.ImageData != null &&
                                            alsarenImage.ImageData.Length != 0)
                                        {
                                            aiResut.FrameCount = vidDisplayChannel.ImageCount;
                                            DrawAIRectangle(aiResut, alsarenImage);
                                            // The outline refresh and button update only happen
                                            // with a player that is not in manual play;
                                            // OnShowAIInfo passes null, so it only draws.
                                            if (rdCinePlayer != null && rdCinePlayer.State != ThirdDicomCinePlayerState.ManualPlay)
                                            {
                                                if (ActiveDisplayer != null)
                                                {
                                                    _uiManager.MainDispatcher.Invoke(() =>
                                                    {
                                                        ActiveDisplayer.ChangeOutLine();
                                                    });
                                                }

                                                if (CanShowAIRelevantUI())
                                                {
                                                    HideAIMarkersCommand.IsVisible = _isShowOutLineCommandVisible;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                _isShowOutLineCommandVisible = false;
                                DrawAIRectangle(null, null);
                            }
                        }
                        else
                        {
                            _isShowOutLineCommandVisible = false;
                            DrawAIRectangle(null, null);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError("Show AI Info Fail," + e);
            }
        }

        /// <summary>
        /// True when any detected object has a positive label and at least one description, or a
        /// label of 12 or more regardless of descriptions. For example, label 3 with no
        /// descriptions gives false, while label 12 with none gives true.
        /// </summary>
        private static bool ContainsValidLesion(AIDiagResultInfo aiResut)
        {
            if (aiResut.AIDiagResult?.OrganDiagResults == null) return false;
            foreach (var organDiagResult in aiResut.AIDiagResult.OrganDiagResults)
            {
                if (organDiagResult == null) continue;
                if (organDiagResult.DetectedObjects != null && organDiagResult.DetectedObjects.Count() != 0)
                {
                    if (organDiagResult.DetectedObjects.Any(a =>
                        ((int)a.Label > 0 &&
                        (a.Descriptions != null && a.Descriptions.Count() > 0))
                        || (int)a.Label >= 12))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Redraws the overlay for the active visual's current frame, or frame 0 without a player.
        /// Passing a null player skips the outline toggle in ShowAIInfo.
        /// </summary>
        private void OnShowAIInfo(object sender, EventArgs e)
        {
            try
            {
                var cinePlayer = ActiveVisual?.CinePlayer as ThirdDicomCinePlayer;
                ShowAIInfo(null, cinePlayer != null ? cinePlayer.CurrentFrame.Index : 0);
            }
            catch (Exception exception)
            {
                Logger.WriteLineError($"Show AI Rectangle error:{exception}");
            }
        }

        /// <summary>
        /// Null arguments clear the overlay. ActiveDisplayer must be set, which the callers check
        /// before calling.
        /// </summary>
        private void DrawAIRectangle(AIDiagResultInfo aiResut, AlsarenImage image)
        {
            _uiManager.MainDispatcher.Invoke(() =>
            {
                ActiveDisplayer.DrawAIRectangle(aiResut, image);
            });
        }
        #endregion

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "<Pending>")]
        private void OnPageIndexChanged(bool clearActiveDisplayerState = true)
        {
            try
            {
                UpdatePageCommandButtonVisibility();
                if (IsFullScreen)
                {
                    var vidDisplayChannel = _vidChannelManager.CurrentDisplayChannel;
                    var start = _pageIndex * _pageFrameSize;
                    var end = start + _pageFrameSize - 1;
                    // Adding _deltaFrames lets the last whole segment absorb the leftover frames.
                    // For example, 200 frames at 60 per segment gives delta 20, and segment 2's
                    // end becomes 199 because 179 + 20 reaches 199.
                    if ((end + _deltaFrames) >= (_imageCount - 1)) end = _imageCount - 1;

                    if (vidDisplayChannel != null)
                    {

                        var displayer = Displayers[_pageIndex % MaxPageSize];
                        displayer.LoadDataByChannel(vidDisplayChannel, start, end, true);
                        _uiManager.MainDispatcher.Invoke(() =>
                        {
                            ActiveDisplayer = displayer;
                        });
                    }
                }
                else
                {
                    if (clearActiveDisplayerState)
                    {
                        _uiManager.MainDispatcher.Invoke(() =>
                        {
                            ActiveDisplayer = null;
                        });
                    }

                    var vidDisplayChannel = _vidChannelManager.CurrentDisplayChannel;
                    if (vidDisplayChannel != null)
                    {
                        var indices = new List<int>();
                        for (var i = 0; i < _pageSize; i++)
                        {
                            // Slot i shows segment pageIndex * 6 + i, so start is that segment
                            // number times _pageFrameSize; for example, page 1 slot 2 starts at 8
                            // * 60 = 480.
                            var start = (i * _pageFrameSize) + _pageIndex * _pageFrameSize * _pageSize;
                            // A slot whose start plus the leftover would reach the frame count has
                            // no segment and is closed. With 200 frames, 60 per segment and delta
                            // 20, slot 3 starts at 180, and 200 >= 200 closes it.
                            if ((start + _deltaFrames) >= _imageCount)
                            {
                                _uiManager.MainDispatcher.Invoke(() =>
                                {
                                    Displayers[i].Close();
                                });
                                continue;
                            }

                            var end = start + _pageFrameSize - 1;
                            if ((end + _deltaFrames) >= (_imageCount - 1)) end = _imageCount - 1;
                            // The displayer waits for its range; OnImageAchieved later loads it
                            // when the channel reports the start frame.
                            Displayers[i].WaitingForImageAchieved(start, end);

                            indices.Add(start);
                            indices.Add(end);
                        }

                        // Each loaded segment's start and end frames are requested, plus the
                        // clip's last frame if not already listed.
                        var last = vidDisplayChannel.ImageCount - 1;
                        if (!indices.Contains(last)) indices.Add(last);
                        if (indices.Count > 0) vidDisplayChannel.DownloadImageDatas(indices);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Download images error{e}");
            }
        }

        /// <summary>
        /// Switches page size and converts the page index between modes. Entering full screen turns
        /// the grid page and active slot into a segment page; for example, page 1 slot 2 becomes 1
        /// * 6 + 2 = 8. Without an active displayer only slot 0 is shown and the index is not
        /// converted. Leaving full screen maps back to page index / 6; for example, 8 gives 9 / 6 =
        /// 1 and 5 gives 6 / 6 - 1 = 0.
        /// </summary>
        private void OnIsFullScreenChanged()
        {
            if (_isFullScreen)
            {
                _pageSize = 1;
                if (ActiveDisplayer != null)
                {
                    PageIndex = (_pageIndex * MaxPageSize) + ActiveDisplayer.Index;
                    foreach (var displayer in Displayers)
                        displayer.IsVisible = ReferenceEquals(displayer, ActiveDisplayer);
                }
                else
                {
                    for (var i = 0; i < Displayers.Count; i++) Displayers[i].IsVisible = i == 0;
                }
            }
            else
            {
                _pageSize = MaxPageSize;
                PageIndex = (_pageIndex + 1) % MaxPageSize == 0 ? (_pageIndex + 1) / MaxPageSize - 1 : (_pageIndex + 1) / MaxPageSize;
                foreach (var displayer in Displayers)
                    displayer.IsVisible = true;
            }

            UpdatePageCommandButtonVisibility();
            OnPropertyChanged(() => PageCount);
        }

        /// <summary>
        /// Activates and shows the new displayer and binds the shared cine player and progress bar
        /// to its visual. For a multi-frame channel it aligns _previousFrameIndex with the segment
        /// start and resets the displayer to that frame before showing the controls. It then
        /// selects the first measure item, tries auto-play and gives the exam data to the storager.
        /// </summary>
        private void OnActiveDiasplayerChanged()
        {
            if (_activeDisplayer != null)
            {
                _activeDisplayer.IsActive = true;
                _activeDisplayer.IsVisible = true;
                _activeDisplayer.UpdateAIVaidDescription += OnUpdateAIVaidDescription;
                if (_systemSettingManager.AutoDivideVideo)
                {
                    // The resize button only appears when the clip is auto-divided, matching
                    // ExecuteMouseDoubleClick, which only toggles full-screen mode in that case.
                    _activeDisplayer.ChangeSizeCommand.IsVisible = true;
                }

                _uiManager.MainDispatcher.Invoke(() =>
                {
                    ActiveVisual = _activeDisplayer.ActiveVisual;
                    CinePlayer.ActiveVisual = _activeVisual;
                    CineProgressbar.CinePlayer = _activeVisual?.CinePlayer;
                    if (_vidDisplayChannel?.ImageCount > 1)
                    {
                        _previousFrameIndex = ActiveDisplayer.StartFrameIndex;
                        ActiveDisplayer.ResetCurrentFrame(_vidDisplayChannel);
                        CinePlayer.IsVisible = true;
                        CineProgressbar.IsVisible = true;
                    }
                    else
                    {
                        CinePlayer.IsVisible = false;
                        CineProgressbar.IsVisible = false;
                    }
                });

                if (DicomMenus != null && DicomMenus.DicomMeasureMenusViewModel != null)
                {
                    DicomMenus.DicomMeasureMenusViewModel.SelectedDicomMeasureItemViewModel = DicomMenus.DicomMeasureMenusViewModel.DicomMeasureItemCollection.Count > 0 ? DicomMenus.DicomMeasureMenusViewModel.DicomMeasureItemCollection.First() : null;
                }

                PlayIfAutoPalayCineEnabled();
                var examData = _vidChannelManager.CurrentDisplayChannel.ExamData;
                DisplayPluginImageStorager.Instance.CurrentExamData = examData;
            }
        }

        private void OnUpdateAIVaidDescription(object sender, string data)
        {
            if (UpdateAIDescription != null)
            {
                UpdateAIDescription(data);
            }
        }

        /// <summary>
        /// Receives each AI description string raised by the active displayer; nothing is forwarded
        /// while it is null.
        /// </summary>
        public Action<string> UpdateAIDescription;

        /// <summary>
        /// The panel disposes each channel it is replaced away from, after detaching its image
        /// handler.
        /// </summary>
        private void OnDisplayChannelChanging()
        {
            if (_vidDisplayChannel != null)
            {
                _vidDisplayChannel.ImageAchieved -= OnImageAchieved;
                _vidDisplayChannel?.Dispose();
            }
        }

        /// <summary>
        /// Sets up a new channel. It hooks image arrival, derives frame rate and segment size,
        /// computes the segment count, resets paging when the exam or auto-divide mode changed,
        /// then loads the displayers. A null or empty channel resets the view instead. The
        /// quality-control state is refreshed for any non-null channel.
        /// </summary>
        private void OnDisplayChannelChanged()
        {
            if (_vidDisplayChannel != null && _vidDisplayChannel.ImageCount > 0)
            {
                _vidDisplayChannel.ImageAchieved += OnImageAchieved;
                _deltaFrames = 0;
                _frameRate = _vidDisplayChannel.FrameRate;
                // Convert.ToInt16 rounds to the nearest whole number; for example, an interval of
                // 2 at 29.97 fps gives 59.94, which becomes 60 frames per segment.
                _pageFrameSize = Convert.ToInt16(_systemSettingManager.CineInterval * _frameRate);
                _imageCount = _vidDisplayChannel.ImageCount;
                CineCount = 0;
                if (_systemSettingManager.AutoDivideVideo)
                {
                    DicomMenus.IsActive = false;
                    // A zero frame count per segment leaves the clip undivided as a single cine.
                    if (_pageFrameSize == 0)
                    {
                        CineCount = 1;
                    }
                    else if (_imageCount % _pageFrameSize == 0)
                    {
                        CineCount = _imageCount / _pageFrameSize;
                    }
                    else
                    {
                        // A remainder above half a segment becomes a segment of its own, and
                        // otherwise it becomes _deltaFrames on the last segment. For example, 230
                        // frames at 60 gives remainder 50, which is above 30, so 4 segments. With
                        // 200 frames the remainder of 20 is kept, so 3 segments with delta 20.
                        CineCount = _imageCount / _pageFrameSize;
                        _deltaFrames = _imageCount - CineCount * _pageFrameSize;
                        if (_deltaFrames > _pageFrameSize / 2)
                        {
                            CineCount = CineCount + 1;
                            _deltaFrames = 0;
                        }
                    }
                }
                else
                {
                    DicomMenus.IsActive = true;
                }
                // Without auto-divide CineCount stays 0 here, so it becomes 1 and the clip plays
                // as one cine.
                if (CineCount <= 0)
                {
                    CineCount = 1;
                }

                // new terminal data
                var newTerminalData = false;
                if (_vidDisplayChannel?.ExamData != null)
                {
                    var examData = _vidDisplayChannel.ExamData;
                    if (string.Compare(_previousTerminaDataId, examData.Id, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        newTerminalData = true;
                        _previousTerminaDataId = examData.Id;
                    }
                }

                var newAutoDivideMode = false;
                if (!_previousAutoDivide.HasValue || _previousAutoDivide.Value != _systemSettingManager.AutoDivideVideo)
                {
                    newAutoDivideMode = true;
                    _previousAutoDivide = _systemSettingManager.AutoDivideVideo;
                }

                _uiManager.MainDispatcher.Invoke(() =>
                {
                    // A new exam or auto-divide mode starts fresh on page 0 with no active
                    // displayer, and goes full screen only for a single cine. The setter runs
                    // OnIsFullScreenChanged only on a change, so the else branch calls it directly
                    // to resync _pageSize and visibility.
                    if (newTerminalData || newAutoDivideMode)
                    {
                        ActiveDisplayer = null;
                        PageIndex = 0;
                        var isFullScreen = CineCount <= 1;
                        if (isFullScreen != IsFullScreen)
                        {
                            IsFullScreen = isFullScreen;
                        }
                        else
                            OnIsFullScreenChanged();
                    }
                });

                // Loading comes after the page and mode reset above, because LoadDataByChannel
                // reads PageIndex, IsFullScreen and _pageSize.
                LoadDataByChannel();
                var imageProcessorManager = AppManager.Instance.GetManager<IImageProcessorManager>();
                if (imageProcessorManager != null)
                {
                    imageProcessorManager.Reset();
                    imageProcessorManager.NotifyChanged();
                }

                // Cine controls stay visible only for a multi-frame clip with an active displayer
                // after loading.
                if (_imageCount > 1 && _activeDisplayer != null)
                {
                    CinePlayer.IsVisible = true;
                    CineProgressbar.IsVisible = true;
                }
                else
                {
                    CinePlayer.IsVisible = false;
                    CineProgressbar.IsVisible = false;
                }

                // Without auto-divide there is a single cine, so displayer 0 is always made
                // active.
                if (!_systemSettingManager.AutoDivideVideo)
                {
                    _uiManager.MainDispatcher.Invoke(() =>
                    {
                        ActiveDisplayer = Displayers[0];
                    });
                }

                // A pending AI frame set by UpdateAIIndex before this channel was ready is applied
                // now.
                if (_aiIndex > 0)
                {
                    SkipToAI();
                }
            }
            else
            {
                _uiManager.MainDispatcher.Invoke(ResetView);
            }

            if (_vidDisplayChannel != null)
            {
                ScrorePageViewModel.Initialize(this._vidDisplayChannel);
                ScrorePageViewModel.refreshQCList();
                ScrorePageViewModel.IsVisible = false;
            }
            // Entry 1 hides the button, while entries 0 and 3 together show it; otherwise it is
            // shown only when quality-control records already exist.
            if (Permission != null)
            {
                if (Permission[1])
                {
                    QCScoreCommand.IsVisible = false;
                }
                else if (Permission[0] && Permission[3])
                {
                    QCScoreCommand.IsVisible = true;
                }
                else
                {
                    if (ScrorePageViewModel.QCRecords.Count > 0)
                    {
                        QCScoreCommand.IsVisible = true;
                    }
                    else
                    {
                        QCScoreCommand.IsVisible = false;
                    }
                }
            }
        }

        private void OnMouseWheelCommandExecute(object obj)
        {
        }

        /// <summary>
        /// The event argument is a frame index; the displayer whose segment starts there, as
        /// registered by OnPageIndexChanged, reloads its data from the channel.
        /// </summary>
        private void OnImageAchieved(object sender, int e)
        {
            if (sender is IVidDisplayChannel vidDisplayChannel)
            {
                var displayer = Displayers.FirstOrDefault(x => x.StartFrameIndex == e);
                displayer?.LoadDataByChannel(vidDisplayChannel, true);
            }
        }

        /// <summary>
        /// Toggling only applies to auto-divided clips, since an undivided clip has a single cine
        /// and no grid.
        /// </summary>
        private void ExecuteMouseDoubleClick(object param)
        {
            if (_systemSettingManager.AutoDivideVideo)
            {
                IsFullScreen = !IsFullScreen;
            }
        }

        /// <summary>
        /// When play starts or stops, _previousFrameIndex is reset to the active segment's start in
        /// full-screen mode. In grid mode this only happens when the active displayer is the last
        /// loaded one, counted as the leading run of displayers with EndFrameIndex above 0.
        /// Stopping also redraws the outline; the hide button then follows the outline flag.
        /// </summary>
        private void OnPlayCommandChanged(object sender, bool e)
        {
            if (_activeDisplayer != null)
            {
                if (IsFullScreen)
                {
                    _previousFrameIndex = ActiveDisplayer.StartFrameIndex;
                }
                else
                {
                    var validDisplayerCount = 0;
                    foreach (var displayer in Displayers)
                    {
                        if (displayer.EndFrameIndex <= 0) break;
                        validDisplayerCount++;
                    }

                    if (validDisplayerCount > 0 && validDisplayerCount <= MaxPageSize
                                                && ReferenceEquals(Displayers[validDisplayerCount - 1],
                                                    ActiveDisplayer))
                    {
                        _previousFrameIndex = ActiveDisplayer.StartFrameIndex;
                    }
                }

                if (e != true)
                {

                    try
                    {
                        if (ActiveDisplayer != null)
                        {
                            _uiManager.MainDispatcher.Invoke(() =>
                            {
                                ActiveDisplayer.ChangeOutLine();
                            });
                        }
                    }
                    catch (Exception exception)
                    {
                        Logger.WriteLineError($"HideAIMarkersCommand error:{exception}");
                    }
                    if (CanShowAIRelevantUI())
                    {
                        HideAIMarkersCommand.IsVisible = _isShowOutLineCommandVisible;
                    }
                }
                else
                {
                    // When playing, the hide button follows the outline flag without the
                    // AI-permission check used in the stopped case.
                    HideAIMarkersCommand.IsVisible = _isShowOutLineCommandVisible;
                }
            }
        }

        /// <summary>
        /// AI-related UI needs both the system AI diagnosis setting and the flag passed to the
        /// constructor.
        /// </summary>
        private bool CanShowAIRelevantUI()
        {
            return _systemSettingManager.AIDiagnosis && _hasAIDiagnosis;
        }
    }
}

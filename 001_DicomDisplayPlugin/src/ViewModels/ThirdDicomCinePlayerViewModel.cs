/*
 * Drives cine playback for the active visual's player. The Play, Pause, Next, Previous and skip
 * commands move the player, and the player's CurrentFrameChanged event feeds Start, End and
 * Progress back for binding. Setting Progress from the UI jumps the player to that frame; when the
 * frame-change handler sets Progress, the UpdateCinePlayerBreaker counter suppresses that jump so
 * the two directions do not feed each other. Playing stashes and clears the measure manager's
 * current tool item, and pausing or reaching the last frame restores it. ActiveVisual must be
 * assigned before any command can reach a player, and swapping it moves the visual and frame
 * subscriptions to the new visual.
 */
using System;
using System.Windows.Input;
using DicomDisplayPlugin.Common.Interfaces;
using DicomDisplayPlugin.Manager;
using DicomDisplayPlugin.Managers.DicomMeasure;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.IUS.Common.Log;

namespace DicomDisplayPlugin.ViewModels
{
    public class ThirdDicomCinePlayerViewModel : ViewModel
    {
        public event EventHandler GetActualWidth;
        public double ActualWidth { get; set; }

        private ICinePlayer _cinePlayer;
        private IVisual _activeVisual;

        private double _downloadProgress;
        public double DownloadProgress
        {
            get { return _downloadProgress; }
            set
            {
                // Changes under 0.001 are ignored, so tiny progress updates raise no notification.
                if (Math.Abs(_downloadProgress - value) < 0.001)
                {
                    return;
                }
                _downloadProgress = value;
                OnPropertyChanged(() => DownloadProgress);
            }
        }


        //播放开始位置
        private int _start;
        public int Start
        {
            get { return _start; }
            set
            {
                if (_start != value)
                {
                    _start = value;
                    OnPropertyChanged(() => Start);
                }
            }
        }

        //播放结束位置
        private int _end;
        public int End
        {
            get { return _end; }
            set
            {
                if (_end != value)
                {
                    _end = value;
                    OnPropertyChanged(() => End);
                }
            }
        }

        //播放当前位置
        private int _progress;
        public int Progress
        {
            get { return _progress; }
            set
            {
                if (_progress != value)
                {
                    _progress = value;
                    // IsPlaying becomes true only here, once the position passes index 1; only
                    // PauseExecute clears it.
                    if (!IsPlaying)
                    {
                        IsPlaying = _progress > 1;
                    }
                    // A level of zero means the change came from outside the frame handler, so the
                    // player is moved; inside the breaker the value only mirrors the player.
                    if (_cinePlayer != null && (_updateCinePlayerBreakerLevel == 0))
                    {
                        _cinePlayer.Pause();
                        // Jump advances by FrameInterval, so the difference from the current frame
                        // is used: Progress 10 with current frame 4 sets an interval of 6, which
                        // is reset to 1 afterwards, as on every jump path.
                        _cinePlayer.FrameInterval = _progress - _cinePlayer.CurrentFrame.Index;
                        _cinePlayer.Jump();
                        _cinePlayer.FrameInterval = 1;

                        OnPlayCommandChanged(false);
                    }
                    OnPropertyChanged(() => Progress);
                }
            }
        }

        private bool _showBufferPanel;
        public bool ShowBufferPanel
        {
            get { return _showBufferPanel; }
            set
            {
                if (_showBufferPanel != value)
                {
                    _showBufferPanel = value;
                    OnPropertyChanged(() => ShowBufferPanel);
                }
            }
        }

        public bool IsPlaying { get; private set; }

        public IVisual ActiveVisual
        {
            get
            {
                return _activeVisual;
            }
            set
            {
                if (!ReferenceEquals(_activeVisual, value))
                {
                    // Pauses before detaching so the outgoing player stops and listeners hear of
                    // it.
                    if (IsPlaying)
                    {
                        PauseExecute(null);
                    }
                    // Unsubscribes while _cinePlayer still refers to the old visual's player;
                    // reassigning it first would leave the old handler attached.
                    if (_activeVisual != null)
                    {
                        if (_cinePlayer != null)
                        {
                            _cinePlayer.CurrentFrameChanged -= OnCurrentFrameChanged;
                        }
                        _activeVisual.StateChanged -= OnActiveVisualStateChanged;
                        _activeVisual.IsActive = false;
                    }
                    _activeVisual = value;
                    if (_activeVisual != null)
                    {
                        _cinePlayer = _activeVisual.CinePlayer;
                        _activeVisual.StateChanged += OnActiveVisualStateChanged;
                        // The handlers are called once right after subscribing, so button
                        // visibility and Start, End and Progress match the new visual at once.
                        OnActiveVisualStateChanged(_activeVisual, EventArgs.Empty);
                        if (_cinePlayer != null)
                        {
                            _cinePlayer.CurrentFrameChanged += OnCurrentFrameChanged;
                            OnCurrentFrameChanged(_cinePlayer, EventArgs.Empty);
                        }
                    }
                    else
                    {
                        _cinePlayer = null;
                    }
                }
            }
        }

        /// <summary>
        /// Set while the progress thumb is dragged; no change notification is raised for it.
        /// </summary>
        public bool IsDraggingProgressBar { get; private set; }
        public ICommand MouseMoveOnThumbCommand { get; }
        public ICommand MouseUpOnThumbCommand { get; }
        public ButtonCommand PauseCommand { get; }
        public ButtonCommand PlayCommand { get; }
        public ButtonCommand NextCommand { get; }
        public ButtonCommand PreviousCommand { get; }
        public ICommand SkipToImageCommand { get; }
        public event EventHandler ShowImageAIInfo;
        public event EventHandler<bool> PlayCommandChanged;
        private readonly IDicomMeasureManager _dicomMeasureManager;
        private IDicomToolItem _currentDicomToolItem;
        public ThirdDicomCinePlayerViewModel()
        {
            IsVisible = false;
            // Fetched once; its IsActiveChanged subscription lasts until DoDispose.
            _dicomMeasureManager = AppManager.Instance.GetManager<IDicomMeasureManager>();
            PauseCommand = new ButtonCommand(PauseExecute, "Pause");
            // Play starts hidden, and OnActiveVisualStateChanged then sets which of Play and Pause
            // is visible.
            PlayCommand = new ButtonCommand(OnPlayExecute, "Play") { IsVisible = false };
            NextCommand = new ButtonCommand(OnNextExecute, "Next");
            PreviousCommand = new ButtonCommand(PreviousExecute, "Previous");
            SkipToImageCommand = new ButtonCommand(OnSkipToImage, "Skip");
            MouseMoveOnThumbCommand = new ButtonCommand(OnMouseMoveOnThumbExecute, "MouseMoveOnThumb");
            MouseUpOnThumbCommand = new ButtonCommand(OnMouseUpOnThumbExecute, "MouseUpOnThumb");
            _dicomMeasureManager.IsActiveChanged += OnIsActiveChanged;
        }

        private void OnSkipToImage(object o)
        {
            try
            {
                if (_cinePlayer != null)
                {
                    // Convert.ToInt32 accepts a boxed number or numeric string and turns null into
                    // 0; a value it cannot convert throws, and the catch below logs it.
                    int index = Convert.ToInt32(o);
                    _cinePlayer.Pause();
                    _cinePlayer.FrameInterval = index - _cinePlayer.CurrentFrame.Index;
                    _cinePlayer.Jump();
                    _cinePlayer.FrameInterval = 1;
                }
            }
            catch (System.Exception e)
            {
                Logger.WriteLineError("Skip to image fail," + e);
            }
        }

        private void OnIsActiveChanged(object sender, EventArgs e)
        {
            // Starting a measurement while the player is visible forces a pause.
            if (IsVisible && _dicomMeasureManager.IsMeasureRunning)
            {
                PauseCommand.Execute(null);
            }
        }

        private void OnMouseUpOnThumbExecute(object obj)
        {
            IsDraggingProgressBar = false;
        }

        private void OnMouseMoveOnThumbExecute(object obj)
        {
            // Pauses first, so the player stops advancing while the thumb is dragged.
            PauseCommand.Execute(null);
            IsDraggingProgressBar = true;
        }

        private void PreviousExecute(object obj)
        {
            if (_cinePlayer != null)
            {
                _cinePlayer.Pause();
                // Steps back one frame with a -1 jump, then restores the interval of 1.
                _cinePlayer.FrameInterval = -1;
                _cinePlayer.Jump();
                _cinePlayer.FrameInterval = 1;
                OnPlayCommandChanged(false);
            }
        }

        private void OnNextExecute(object obj)
        {
            if (_cinePlayer != null)
            {
                _cinePlayer.Pause();
                _cinePlayer.FrameInterval = 1;
                _cinePlayer.Jump();
                _cinePlayer.FrameInterval = 1;
                OnPlayCommandChanged(false);
            }
        }

        private void OnPlayExecute(object obj)
        {
            // Remembers the active measure tool and clears it for playback; PauseExecute and the
            // last frame restore it. IsPlaying is not set here.
            _currentDicomToolItem = _dicomMeasureManager.CurrentDicomToolItem;
            OnPlayCommandChanged(true);
            _cinePlayer?.Play();
            _dicomMeasureManager.CurrentDicomToolItem = null;
        }

        // 点击点放状态改变
        private void PauseExecute(object obj)
        {
            OnPlayCommandChanged(false);
            _cinePlayer?.Pause();
            // Cleared whether or not the player was running.
            IsPlaying = false;
            // Restores only when a previous play stashed a tool, so an empty stash never clears
            // the current tool.
            if (_currentDicomToolItem != null)
            {
                _dicomMeasureManager.CurrentDicomToolItem = _currentDicomToolItem;
            }
        }

        private void OnActiveVisualStateChanged(object sender, EventArgs eventArgs)
        {
            // A frozen single-image state offers Play; every other state offers Pause.
            if (_activeVisual.State == VisualStates.FreezedSingle)
            {
                PauseCommand.IsVisible = false;
                PlayCommand.IsVisible = true;
            }
            else
            {
                PauseCommand.IsVisible = true;
                PlayCommand.IsVisible = false;
            }
        }

        public void SkipToImage(int index)
        {
            // Negative indices are ignored; the jump itself pauses the player.
            if (index >= 0)
            {
                OnSkipToImage(index);
            }
        }

        // 当视频帧数改变时，通过在Frame和index之间换算，将currentFrame值更新成为正确的值，显示在showcasefield/说明播放到第几帧
        private void OnCurrentFrameChanged(object sender, EventArgs eventArgs)
        {
            if (_cinePlayer != null)
            {
                try
                {
                    var displayChannel = AppManager.Instance.GetManager<IVidChannelManager>().CurrentDisplayChannel;
                    if (displayChannel != null)
                    {
                        // Only multi-image channels whose end frame is past index 0 update the
                        // position. A single-image channel raises ShowImageAIInfo instead, and a
                        // channel with no images does neither.
                        if (displayChannel.ImageCount > 1)
                        {
                            if (_cinePlayer.EndFrame != null && _cinePlayer.EndFrame.Index > 0)
                            {
                                if (_dicomMeasureManager.IsMeasureRunning)
                                {
                                    // A frame change discards a measurement in progress through
                                    // Undo(true).
                                    _dicomMeasureManager.Undo(true);
                                }

                                if (_cinePlayer.StartFrame != null)
                                {
                                    Start = _cinePlayer.StartFrame.Index;
                                }
                                if (_cinePlayer.EndFrame != null)
                                {
                                    End = _cinePlayer.EndFrame.Index;
                                }

                                // Inside this scope the Progress setter skips its pause-and-jump,
                                // so mirroring the player's frame does not stop or reposition the
                                // player.
                                using (new UpdateCinePlayerBreaker(this))
                                {
                                    if (_cinePlayer.CurrentFrame != null)
                                    {
                                        Progress = _cinePlayer.CurrentFrame.Index;

                                        // On the last image (for example, index 9 of 10 images),
                                        // the tool stashed by OnPlayExecute is restored.
                                        if (_cinePlayer.CurrentFrame.Index == (displayChannel.ImageCount - 1))
                                        {
                                            _dicomMeasureManager.CurrentDicomToolItem = _currentDicomToolItem;
                                        }
                                    }
                                }
                            }
                        }
                        else if(displayChannel.ImageCount == 1)
                        {
                            ShowImageAIInfo?.Invoke(null, EventArgs.Empty);
                        }
                        // Starts playback on its own while at frame 0 and not marked as playing.
                        if (Progress == 0 && !IsPlaying)
                        {
                            OnPlayExecute(null);
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.WriteLineError($"Can not get Progress, Error:{e}");
                }
            }
        }

        protected override void DoDispose()
        {
            // Removes the only subscription made in the constructor.
            _dicomMeasureManager.IsActiveChanged -= OnIsActiveChanged;
            base.DoDispose();
        }

        protected virtual void OnPlayCommandChanged(bool isPlay)
        {
            // Passes true when play starts, and false on pause, Next, Previous and a Progress
            // change made outside the frame handler.
            PlayCommandChanged?.Invoke(this, isPlay);
        }

        /// <summary>
        /// Nesting depth of UpdateCinePlayerBreaker scopes; the Progress setter drives the player
        /// only when it is zero.
        /// </summary>
        private int _updateCinePlayerBreakerLevel;

        /// <summary>
        /// A count rather than a flag keeps nested scopes correct, and using it in a using block
        /// guarantees the decrement even when the body throws.
        /// </summary>
        private class UpdateCinePlayerBreaker : IDisposable
        {
            private readonly ThirdDicomCinePlayerViewModel _owner;

            public UpdateCinePlayerBreaker(ThirdDicomCinePlayerViewModel owner)
            {
                _owner = owner;
                _owner._updateCinePlayerBreakerLevel++;
            }

            public void Dispose()
            {
                _owner._updateCinePlayerBreakerLevel--;
            }
        }
    }
}

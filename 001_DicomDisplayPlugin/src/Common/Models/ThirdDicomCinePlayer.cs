/*
 * Drives cine playback of a frame sequence held by an IThirdDicomReplayVisual. The player keeps
 * frame objects whose indices and timestamps are read back from the visual, and it moves the
 * current frame by asking the visual to show a new index. Play, Pause, AutoPlay and AutoPause only
 * request a state; the State setter decides whether the request takes effect and whether to start
 * or stop a background loop. That loop waits one frame interval per step and advances one frame,
 * wrapping from the customized end back to the customized start. Reset re-reads every frame from
 * the visual so the cached indices match a newly loaded record.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DicomDisplayPlugin.Common.Interfaces;

namespace DicomDisplayPlugin.Common.Models
{
    public class ThirdDicomCinePlayer : ICinePlayer
    {
        private int _speed;
        private IFrame _customizedStartFrame;
        private ThirdDicomCinePlayerState _state;
        private readonly IThirdDicomReplayVisual _visual;
        private IFrame _customizedEndFrame;
        /// <summary>
        /// Sleep interval between frames in milliseconds.
        /// </summary>
        private int waitTime;
        /// <summary>
        /// Set by InternalPause and Dispose to stop the running loop; the loop clears it again on
        /// exit, so one set stops one loop.
        /// </summary>
        private volatile bool threadSwitch = false;
        /// <summary>
        /// Changes whenever a loop is started or paused, so any loop started earlier exits.
        /// </summary>
        private volatile int _playGeneration;
        public event EventHandler CurrentFrameChanged;
        public IFrame StartFrame { get; }

        public IFrame EndFrame { get; }

        /// <summary>
        /// Reassigning retags the given frame as CustomizedStartFrame, so its Update and
        /// SetFrameIndex read and write the visual's customized start index rather than whatever
        /// type it had.
        /// </summary>
        public IFrame CustomizedStartFrame
        {
            get => _customizedStartFrame;
            set
            {
                _customizedStartFrame = value;
                if (_customizedStartFrame.FrameType != FrameType.CustomizedStartFrame)
                {
                    (_customizedStartFrame as IThirdDicomFrame).SetFrameType(FrameType.CustomizedStartFrame);
                }
                OnCurrentFrameChanged();
            }
        }

        public IFrame CustomizedEndFrame
        {
            get => _customizedEndFrame;
            set
            {
                _customizedEndFrame = value;
                if (_customizedEndFrame.FrameType != FrameType.CustomizedEndFrame)
                {
                    (_customizedEndFrame as IThirdDicomFrame).SetFrameType(FrameType.CustomizedEndFrame);
                }
                OnCurrentFrameChanged();
            }
        }

        public double FrameRate { get; set; }

        public IFrame CurrentFrame { get; }

        public IFrame MaxFrame { get; }

        public double SpeedValue { get; private set; }

        /// <summary>
        /// Clamped to 1..10 and mapped to SpeedValue 0.1..1.0. For example, 25 fps at speed 5 gives
        /// 1000 / 25 / 0.5 = 80 ms per frame, half the playback rate of speed 10. With no frame
        /// rate the wait falls back to 10 ms.
        /// </summary>
        public int Speed
        {
            get => _speed;
            set
            {
                var speed = value;
                if (speed < 1)
                {
                    speed = 1;
                }

                if (speed > 10)
                {
                    speed = 10;
                }

                _speed = speed;
                SpeedValue = _speed / 10.0f;
                // This expression is in milliseconds: at 25 fps and speed 10 it gives 40.
                waitTime = (int)(FrameRate > 0 ? (1000 / FrameRate / SpeedValue) : 10);
            }
        }

        /// <summary>
        /// Step added to the current index by Jump; playback resets it to 1 after each step and
        /// uses other values only for the wrap back to the customized start.
        /// </summary>
        public int FrameInterval { get; set; }

        /// <summary>
        /// Requests are filtered, not applied blindly: a manual pause or manual play is never
        /// overridden by an automatic play request, and an automatic pause leaves a manual pause in
        /// place. Only transitions that change playback call InternalPlay or InternalPause;
        /// switches such as AutoPlay to ManualPlay only relabel a loop that is already running. The
        /// checks are separate ifs on the updated _state, but no later branch matches the state an
        /// earlier one just set.
        /// </summary>
        public ThirdDicomCinePlayerState State
        {
            get => _state;
            private set
            {
                if (_state != value)
                {
                    if (_state == ThirdDicomCinePlayerState.ManualPause && value == ThirdDicomCinePlayerState.AutoPause)
                    {
                        _state = ThirdDicomCinePlayerState.ManualPause;
                    }

                    if (_state == ThirdDicomCinePlayerState.ManualPause && value == ThirdDicomCinePlayerState.AutoPlay)
                    {
                        _state = ThirdDicomCinePlayerState.ManualPause;
                    }

                    if (_state == ThirdDicomCinePlayerState.ManualPause && value == ThirdDicomCinePlayerState.ManualPlay)
                    {
                        _state = ThirdDicomCinePlayerState.ManualPlay;
                        InternalPlay();
                    }

                    // An automatic pause is allowed to stop a manual play, unlike an automatic
                    // play, which cannot resume a manual pause.
                    if (_state == ThirdDicomCinePlayerState.ManualPlay && value == ThirdDicomCinePlayerState.AutoPause)
                    {
                        _state = ThirdDicomCinePlayerState.AutoPause;
                        InternalPause();
                    }

                    if (_state == ThirdDicomCinePlayerState.ManualPlay && value == ThirdDicomCinePlayerState.AutoPlay)
                    {
                        _state = ThirdDicomCinePlayerState.ManualPlay;
                    }

                    if (_state == ThirdDicomCinePlayerState.ManualPlay &&
                        value == ThirdDicomCinePlayerState.ManualPause)
                    {
                        _state = ThirdDicomCinePlayerState.ManualPause;
                        InternalPause();
                    }

                    if (_state == ThirdDicomCinePlayerState.AutoPause &&
                        value == ThirdDicomCinePlayerState.ManualPause)
                    {
                        _state = ThirdDicomCinePlayerState.ManualPause;
                    }

                    if (_state == ThirdDicomCinePlayerState.AutoPause && value == ThirdDicomCinePlayerState.ManualPlay)
                    {
                        _state = ThirdDicomCinePlayerState.ManualPlay;
                        InternalPlay();
                    }

                    if (_state == ThirdDicomCinePlayerState.AutoPause && value == ThirdDicomCinePlayerState.AutoPlay)
                    {
                        _state = ThirdDicomCinePlayerState.AutoPlay;
                        InternalPlay();
                    }

                    if (_state == ThirdDicomCinePlayerState.AutoPlay && value == ThirdDicomCinePlayerState.ManualPause)
                    {
                        _state = ThirdDicomCinePlayerState.ManualPause;
                        InternalPause();
                    }

                    if (_state == ThirdDicomCinePlayerState.AutoPlay && value == ThirdDicomCinePlayerState.ManualPlay)
                    {
                        _state = ThirdDicomCinePlayerState.ManualPlay;
                    }

                    if (_state == ThirdDicomCinePlayerState.AutoPlay &&
                        value == ThirdDicomCinePlayerState.AutoPause)
                    {
                        _state = ThirdDicomCinePlayerState.AutoPause;
                        InternalPause();
                    }
                }
            }
        }

        /// <summary>
        /// Manual-reset event the loop waits on for one frame interval. A timeout means "advance a
        /// frame"; a Set from InternalPause wakes the wait early so the loop can exit without
        /// stepping.
        /// </summary>
        private EventWaitHandle _checkFirstFrameEvent = new EventWaitHandle(false, EventResetMode.ManualReset);
        private object _stopLock = new object();
        /// <summary>
        /// Serializes the start and stop paths so threadSwitch and _playGeneration are changed
        /// together.
        /// </summary>
        private object threadSwitchLock = new object();

        /// <summary>
        /// Starts in AutoPause with no loop running, so nothing plays until a play request arrives.
        /// </summary>
        public ThirdDicomCinePlayer(IThirdDicomReplayVisual iThirdDicomReplayVisual)
        {
            _state = ThirdDicomCinePlayerState.AutoPause;
            _visual = iThirdDicomReplayVisual;
            FrameRate = _visual.FrameRate;
            StartFrame = new ThirdDicomFrame(_visual, FrameType.StartFrame);
            EndFrame = new ThirdDicomFrame(_visual, FrameType.EndFrame);
            CurrentFrame = new ThirdDicomFrame(_visual, FrameType.CurrentFrame);
            CustomizedStartFrame = new ThirdDicomFrame(_visual, FrameType.CustomizedStartFrame);
            CustomizedEndFrame = new ThirdDicomFrame(_visual, FrameType.CustomizedEndFrame);
            MaxFrame = EndFrame;
            var t = 1 / FrameRate;
            // Frame interval minus 5 ms, so 25 fps gives 40 - 5 = 35 ms. A frame rate of zero or
            // less falls back to 1000 ms.
            waitTime = (int) (FrameRate > 0 ? (t * 1000 - 5) : 1000);
        }

        /// <summary>
        /// 播放
        /// </summary>
        public void Play()
        {
            State = ThirdDicomCinePlayerState.ManualPlay;
        }

        /// <summary>
        /// 暂停
        /// </summary>
        public void Pause()
        {
            State = ThirdDicomCinePlayerState.ManualPause;
        }

        /// <summary>
        /// 跳转
        /// </summary>
        public void Jump()
        {
            // Adds FrameInterval to the current index and clamps the result to the full record
            // range, not the customized range. For example, current 8 with interval 5 and end 10
            // lands on 10. The visual then shows that frame and the frame object re-reads its
            // index.
            var index = CurrentFrame.Index + FrameInterval;
            if (index < StartFrame.Index)
            {
                index = StartFrame.Index;
            }

            if (index > EndFrame.Index)
            {
                index = EndFrame.Index;
            }

            (CurrentFrame as IThirdDicomFrame).SetFrameIndex(index);
            OnCurrentFrameChanged();
        }

        /// <summary>
        /// 自动暂停
        /// </summary>
        public void AutoPause()
        {
            State = ThirdDicomCinePlayerState.AutoPause;
        }

        /// <summary>
        /// 复位
        /// </summary>
        public void Reset()
        {
            // Refreshes all five frames from the visual, restores a step of 1 and full speed, and
            // notifies listeners once at the end.
            StartFrame.Update();
            EndFrame.Update();
            CurrentFrame.Update();
            CustomizedStartFrame.Update();
            CustomizedEndFrame.Update();
            FrameInterval = 1;
            // The Speed setter recomputes waitTime without the 5 ms offset, so waitTime is
            // recalculated below to override it. SpeedValue is also reset explicitly.
            Speed = 10;
            SpeedValue = 1;
            var t = 1 / FrameRate;
            waitTime = (int) (FrameRate > 0 ? (t * 1000 - 5) : 1000);
            OnCurrentFrameChanged();
        }

        public void UpdateCurrentFrame()
        {
            CurrentFrame.Update();
            OnCurrentFrameChanged();
        }

        public void AutoPlay()
        {
            State = ThirdDicomCinePlayerState.AutoPlay;
        }

        /// <summary>
        /// reset player state to auto pause and pause the cine play.
        /// </summary>
        public void ResetState()
        {
            // Writes the field directly to bypass the setter's rules, so even a manual pause or
            // manual play is forced back to AutoPause and the loop is stopped.
            _state = ThirdDicomCinePlayerState.AutoPause;
            InternalPause();
        }

        /// <summary>
        /// start player
        /// </summary>
        private async void StartPlayer()
        {
            // The generation captured here lets any later play or pause retire this loop, even if
            // threadSwitch has been cleared by then.
            var generation = _playGeneration;
            await Task.Run(() =>
            {
                while (true)
                {
                    if (threadSwitch || generation != _playGeneration)
                    {
                        threadSwitch = false;
                        return;
                    }

                    lock (_stopLock)
                    {
                        _checkFirstFrameEvent.Reset();
                    }

                    // WaitOne returns true only when InternalPause sets the event, in which case
                    // no frame is stepped and the next pass sees the exit condition.
                    if (!_checkFirstFrameEvent.WaitOne(waitTime))
                    {
                        //播放到最后一帧自动跳转到首帧
                        if (CurrentFrame.Index + 1 > CustomizedEndFrame.Index)
                        {
                            // Wrap rule: with customized start 3, end 10 and current 10, the check
                            // 11 > 10 sets the step to 3 - 10 = -7, so Jump lands on frame 3.
                            FrameInterval = CustomizedStartFrame.Index - CurrentFrame.Index;
                        }

                        Jump();
                        // Restored after every step so the wrap offset never carries into the next
                        // frame.
                        FrameInterval = 1;
                    }
                }
            });
        }

        /// <summary>
        /// Performs the same wrap-and-advance step as one timeout of the playback loop.
        /// </summary>
        private void OnTimeout(object sender, EventArgs e)
        {
            //播放到最后一帧自动跳转到首帧
            if (CurrentFrame.Index + 1 > CustomizedEndFrame.Index)
            {
                FrameInterval = CustomizedStartFrame.Index - CurrentFrame.Index;
            }

            Jump();
            FrameInterval = 1;
        }

        private void InternalPlay()
        {
            // A record with a single frame, or none, cannot play, so the visual is only switched
            // to its still state.
            if (EndFrame.Index > StartFrame.Index)
            {
                FrameInterval = 1;
                lock (threadSwitchLock)
                {
                    // Waits two frame intervals while holding the lock, so a loop still inside its
                    // WaitOne reaches its exit check before threadSwitch is cleared for the new
                    // loop.
                    Thread.Sleep(waitTime * 2);
                    threadSwitch = false;
                    _playGeneration++;
                    StartPlayer();
                }

                _visual.ChangeState(VisualStates.FreezedCine);
            }
            else
            {
                _checkFirstFrameEvent.Reset();
                _visual.ChangeState(VisualStates.FreezedSingle);
            }
        }

        private void InternalPause()
        {
            lock (threadSwitchLock)
            {
                threadSwitch = true;
                _playGeneration++;
                // Wakes a loop that is waiting now; if the loop is between waits, the next Reset
                // of the event is followed by the flag check on the loop's next pass.
                _checkFirstFrameEvent.Set();
            }

            _visual.ChangeState(VisualStates.FreezedSingle);
        }

        protected virtual void OnCurrentFrameChanged()
        {
            CurrentFrameChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            // Stops the loop without setting the event, so a waiting loop may still step one more
            // frame after its current wait times out.
            lock (threadSwitchLock)
            {
                threadSwitch = true;
                _playGeneration++;
            }
        }
    }


    /// <summary>
    /// Frame whose index comes from the visual according to its FrameType. The same object can be
    /// retargeted by SetFrameType.
    /// </summary>
    public class ThirdDicomFrame : ThirdDicomFrameBase, IThirdDicomFrame
    {
        private readonly IThirdDicomReplayVisual _visual;

        public ThirdDicomFrame(IThirdDicomReplayVisual visual, FrameType frameType)
            : base(frameType)
        {
            _visual = visual;
        }

        public override void Update()
        {
            // The visual's frame rate is passed back together with the image so the timestamp can
            // be derived.
            Alsaren.miviVel.Common.Vid2.AlsarenImage image = _visual.GetImage(FrameType, out var framerate);

            if (image == null)
            {
                // Without an image, the previous Index and Timestamp are kept unchanged.
                return;
            }

            Index = image.Index;
            if (framerate <= 0)
            {
                return;
            }

            // Index 24 at 25 fps gives (24 + 1) / 25 = 1.0 s; index 0 is pinned to 0 rather than
            // 1/25.
            if (Index > 0)
            {
                Timestamp = (Index + 1) / framerate;
            }
            else
            {
                Timestamp = 0;
            }
        }

        public void SetFrameIndex(int index)
        {
            // Start, end and max frames are derived from the record itself, so only current and
            // customized frames can be moved.
            if (FrameType == FrameType.StartFrame ||
                FrameType == FrameType.EndFrame ||
                FrameType == FrameType.MaxFrame)
            {
                throw new InvalidOperationException($"{FrameType} doesn't support set index.");
            }

            _visual.SetFrame(FrameType, index);
            Update();
        }

        public void SetFrameType(FrameType frameType)
        {
            FrameType = frameType;
        }

        /// <summary>
        /// The copy shares the same visual, so calling Update on it reads live data again.
        /// </summary>
        public override IFrame Clone()
        {
            return new ThirdDicomFrame(_visual, FrameType)
            {
                Index = Index,
                Timestamp = Timestamp
            };
        }
    }

    /// <summary>
    /// Value-only frame that stores type, index and timestamp; its Update does nothing.
    /// </summary>
    public class ThirdDicomFrameBase : IFrame
    {
        public FrameType FrameType { get; protected set; }
        public int Index { get; protected set; }
        public double Timestamp { get; protected set; }


        public ThirdDicomFrameBase(FrameType frameType)
        {
            FrameType = frameType;
        }

        public ThirdDicomFrameBase(FrameType frameType, int index, double timestamp)
        {
            FrameType = frameType;
            Index = index;
            Timestamp = timestamp;
        }

        public virtual void Update()
        {
        }

        public virtual IFrame Clone()
        {
            return new ThirdDicomFrameBase(FrameType, Index, Timestamp);
        }
    }
}

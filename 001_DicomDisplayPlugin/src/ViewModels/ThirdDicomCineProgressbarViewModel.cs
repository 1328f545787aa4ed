/*
 * Mirrors a cine player's frame positions into five bindable frame view models: start, end,
 * customized start, customized end and current. Assigning CinePlayer moves the CurrentFrameChanged
 * subscription to the new player, refreshes all five at once and sets IsEnabled from whether a
 * player is present. Every later frame change refreshes them again.
 */
using DicomDisplayPlugin.Common.Interfaces;
using Alsaren.IUS.Common.Client.ViewModels;

namespace DicomDisplayPlugin.ViewModels
{
    public class ThirdDicomCineProgressbarViewModel : ViewModel
    {
        public FrameViewModel StartFrame { get; private set; }

        public FrameViewModel EndFrame { get; private set; }

        public FrameViewModel CineplayStartFrame { get; private set; }

        public FrameViewModel CineplayEndFrame { get; private set; }

        public FrameViewModel CurrentFrame { get; private set; }

        private ICinePlayer _player;
        public ICinePlayer CinePlayer
        {
            get { return _player; }
            set
            {
                if (!ReferenceEquals(_player, value))
                {
                    if (_player != null)
                    {
                        _player.CurrentFrameChanged -= OnPlayerCurrentFrameChanged;
                    }
                    _player = value;
                    if (_player != null)
                    {
                        _player.CurrentFrameChanged += OnPlayerCurrentFrameChanged;
                        OnPlayerCurrentFrameChanged(null, System.EventArgs.Empty);
                    }
                    // IsEnabled is recomputed only when the player reference actually changes.
                    IsEnabled = _player != null;
                }
            }
        }

        public ThirdDicomCineProgressbarViewModel()
        {
            StartFrame = new FrameViewModel();
            EndFrame = new FrameViewModel(1.0);
            CineplayStartFrame = new FrameViewModel();
            CineplayEndFrame = new FrameViewModel(1.0);
            CurrentFrame = new FrameViewModel();
        }

        private void OnPlayerCurrentFrameChanged(object sender, System.EventArgs e)
        {
            if (_player != null)
            {
                StartFrame.Update(_player.StartFrame);
                EndFrame.Update(_player.EndFrame);
                CineplayStartFrame.Update(_player.CustomizedStartFrame, EndFrame, StartFrame);
                CineplayEndFrame.Update(_player.CustomizedEndFrame, EndFrame, StartFrame);
                CurrentFrame.Update(_player.CurrentFrame, EndFrame, StartFrame);
            }
        }
    }

    /// <summary>
    /// Bindable copy of one frame's index and timestamp, both kept non-negative.
    /// </summary>
    public class FrameViewModel : ViewModel
    {
        private int _index;
        public int Index
        {
            get { return _index; }
            private set
            {
                // Negative indices are clamped to 0, and a notification is raised only on an
                // actual change.
                if (value < 0)
                {
                    value = 0;
                }
                if (_index != value)
                {
                    _index = value;
                    OnPropertyChanged(() => Index);
                }
            }
        }

        private double _timestamp;
        public double Timestamp
        {
            get { return _timestamp; }
            private set
            {
                // Negatives are clamped to 0, and every assignment notifies both Timestamp and
                // Time, which is derived from it.
                if (value < 0)
                {
                    value = 0;
                }
                _timestamp = value;
                OnPropertyChanged(() => Timestamp);
                OnPropertyChanged(() => Time);
            }
        }

        public string Time
        {
            // Seconds with one decimal; for example, 12.34 gives "12.3 s".
            get { return $"{Timestamp.ToString("F1")} s"; }
        }

        public FrameViewModel(double alternativePercentage = 0)
        {
        }

        internal void Update(IFrame frame)
        {
            // A missing frame resets both values to zero instead of keeping stale ones.
            if (frame == null)
            {
                Index = 0;
                Timestamp = 0;
            }
            else
            {
                Index = frame.Index;
                Timestamp = frame.Timestamp;
            }
        }

        internal void Update(IFrame frame, FrameViewModel endFrame, FrameViewModel beginFrame = null)
        {
            Update(frame);
        }
    }
}

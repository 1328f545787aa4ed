/*
 * Shows one recorded frame sequence from an IVidDisplayChannel as a WPF BitmapSource and can host
 * a ThirdDicomCinePlayer that steps through it. SetRecord binds a channel and the start and end
 * indices, loads the first frame and resets the player. Setting CurrentFrameIndex fetches the
 * frame bytes, downloading them again if needed, then decodes and processes them on the main
 * dispatcher and raises ImageChanged. The player reads frame indices back through
 * GetImage(FrameType) and moves frames through SetFrame, so both classes share the index fields
 * kept here.
 */
using System;
using System.IO;
using System.Windows.Media.Imaging;
using DicomDisplayPlugin.Common.Interfaces;
using DicomDisplayPlugin.Manager;
using DisplayPlugin.Common.Managers.Interfaces;
using Alsaren.IUS.Common.Log;
using Alsaren.miviVel.Common.Vid2;
using Alsaren.miviVel.Common.Vid2.Visuals;

namespace DicomDisplayPlugin.Common.Models
{
    public class ThirdDicomReplayVisual : IThirdDicomReplayVisual
    {
        public event EventHandler ImageChanged;

        public event EventHandler StateChanged;

        public event EventHandler IsActiveChanged;

        public string ClipImageId { get; private set; }

        public IVisual CopiedSource { get; private set; }
        /// <summary>
        /// The unprocessed bitmap, kept so a processor setting change can be reapplied to it
        /// without decoding the frame again.
        /// </summary>
        private BitmapSource _currentImage;
        private BitmapSource _image;

        /// <summary>
        /// Every assignment raises ImageChanged, including assigning null during Dispose.
        /// </summary>
        public BitmapSource Image
        {
            get => _image;
            internal set
            {
                _image = value;
                OnImageChanged();
            }
        }

        public DicomRect Region { get; private set; }

        public ICinePlayer CinePlayer { get; }

        public double FrameRate { get; }

        VisualStates _state;

        public VisualStates State
        {
            get => _state;
            set
            {
                if (_state != value)
                {
                    _state = value;
                    OnStateChanged();
                }
            }
        }

        bool _isActive;

        /// <summary>
        /// Deactivating also calls Release, which pauses the player and clears the clip id and file
        /// path.
        /// </summary>
        public bool IsActive
        {
            get => _isActive;
            set
            {
                if (_isActive != value)
                {
                    _isActive = value;
                    if (!_isActive)
                    {
                        Release();
                    }

                    OnActiveChanged();
                }
            }
        }

        public string ImageFilePath { get; private set; }

        public DateTime ImageFirstRunTimestamp { get; private set; }

        public string Name { get; private set; }

        public bool AllowMeasure { get; private set; }

        private int _currentFrameIndex = 0;
        private int _customizedStartFrameIndex;
        private int _customizedEndFrameIndex;
        private IVidDisplayChannel _displayChannel;
        private IUiManager _uiManager;
        private IImageProcessorManager _imageProcessorManager;
        public int StartFrameIndex => _customizedStartFrameIndex;
        public int EndFrameIndex => _customizedEndFrameIndex;
        /// <summary>
        /// When true, CurrentFrameIndex reloads the frame even if the index did not change.
        /// </summary>
        private bool _forceUpdateCurrentFrameIndex;

        /// <summary>
        /// A player is created only when isCinePlayer is true, which is why later calls reach the
        /// player through ?. .
        /// </summary>
        public ThirdDicomReplayVisual(double frameRate, bool isCinePlayer)
        {
            FrameRate = frameRate;
            _uiManager = AppManager.Instance.GetManager<IUiManager>();
            _imageProcessorManager = AppManager.Instance.GetManager<IImageProcessorManager>();
            CopiedSource = null;
            if (isCinePlayer)
            {
                CinePlayer = new ThirdDicomCinePlayer(this);
            }

            State = VisualStates.FreezedSingle;
            if (_imageProcessorManager != null)
            {
                _imageProcessorManager.ProcessorPropertyChanged += OnProcessorPropertyChanged;
            }
        }

        /// <summary>
        /// Returns null instead of throwing when the channel cannot supply or parse the bytes, and
        /// logs the exception.
        /// </summary>
        private AlsarenImage GetAlsarenImage(int index)
        {
            AlsarenImage alsarenImage = null;
            try
            {
                alsarenImage = AlsarenImage.FromBytes(_displayChannel.GetImageData(index));
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Get alsarenImage error:{e}");
            }

            return alsarenImage;
        }

        /// <summary>
        /// Fetches the frame and retries once after forcing a download when the image is missing or
        /// carries a different index than the one requested. Returns null when no channel is bound.
        /// </summary>
        private AlsarenImage GetImage(int index)
        {
            if (_displayChannel != null)
            {
                var alsarenImage = GetAlsarenImage(index);
                if (alsarenImage == null)
                {
                    _displayChannel.DownloadImageData(index, true);
                    alsarenImage = GetAlsarenImage(index);
                }

                if (alsarenImage != null && alsarenImage.Index != index)
                {
                    _displayChannel.DownloadImageData(index, true);
                    alsarenImage = GetAlsarenImage(index);
                }

                return alsarenImage;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Maps each frame type to an index: the start frame is 0 and the end frame is ImageCount -
        /// 1. Any other type, or any exception, yields null. The out frame rate is always this
        /// visual's FrameRate.
        /// </summary>
        public AlsarenImage GetImage(FrameType frameType, out double framerate)
        {
            framerate = FrameRate;
            try
            {
                switch (frameType)
                {
                    case FrameType.StartFrame:
                        return GetImage(0);
                    case FrameType.EndFrame:
                        return GetImage(_displayChannel.ImageCount - 1);
                    case FrameType.CurrentFrame:
                        return GetImage(_currentFrameIndex);
                    case FrameType.CustomizedStartFrame:
                        return GetImage(_customizedStartFrameIndex);
                    case FrameType.CustomizedEndFrame:
                        return GetImage(_customizedEndFrameIndex);
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"GetImage failed, FrameType:{frameType}, exception:{e}.");
            }

            return null;
        }

        public int CurrentFrameIndex
        {
            get => _currentFrameIndex;
            set
            {
                // Ignores indices outside 0..ImageCount - 1. The index is stored before loading,
                // so it changes even when the image then comes back null.
                if (_currentFrameIndex != value || _forceUpdateCurrentFrameIndex)
                {
                    if (value < 0 || value >= _displayChannel.ImageCount)
                    {
                        return;
                    }

                    _currentFrameIndex = value;

                    try
                    {
                        var image = GetImage(_currentFrameIndex);
                        if (image != null)
                        {
                            // Invoke blocks until the bitmap is built and displayed, so a cine
                            // loop calling from a worker thread does not step again before the
                            // frame is shown.
                            _uiManager.MainDispatcher.Invoke(() =>
                            {
                                //获取图片绘制单位的宽和高赋给Region(CASE-11185)
                                Region = new DicomRect(0, 0, image.Width, image.Height);
                                var currentImage = ConvertToBitmap(image.ImageData);
                                if (currentImage != null)
                                {
                                    // The raw image is stored before processing; only the
                                    // processed copy is published through Image.
                                    _currentImage = currentImage;
                                    var imageProcessorManager =
                                        AppManager.Instance.GetManager<IImageProcessorManager>();
                                    if (imageProcessorManager != null)
                                    {
                                        currentImage = imageProcessorManager.Process(currentImage);
                                    }

                                    Image = currentImage;
                                }
                            });
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.WriteLineError($"ThirdDicomReplayVisual.SetImage failed. {e}");
                        // A failed frame load pauses playback on the UI thread instead of letting
                        // the loop keep failing.
                        _uiManager.MainDispatcher.Invoke(() => { CinePlayer?.Pause(); });
                    }
                }
            }
        }

        /// <summary>
        /// Only current and customized frames can be set. The customized indices are stored without
        /// any range check or redraw.
        /// </summary>
        public void SetFrame(FrameType frameType, int frameIndex)
        {
            switch (frameType)
            {
                case FrameType.CurrentFrame:
                    CurrentFrameIndex = frameIndex;
                    break;
                case FrameType.CustomizedStartFrame:
                    _customizedStartFrameIndex = frameIndex;
                    break;
                case FrameType.CustomizedEndFrame:
                    _customizedEndFrameIndex = frameIndex;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Unlike the State setter, this always raises StateChanged, even when the state is
        /// unchanged.
        /// </summary>
        public void ChangeState(VisualStates visualState)
        {
            _state = visualState;
            OnStateChanged();
        }

        /// <summary>
        /// Needed because SetRecord writes _currentFrameIndex before loading; without the flag the
        /// setter would see an equal index and skip loading the frame.
        /// </summary>
        private void ForceUpdateCurrentFrameIndex(int index)
        {
            _forceUpdateCurrentFrameIndex = true;
            try
            {
                CurrentFrameIndex = index;
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"LorvizoReplayVisual ForceUpdateCurrentFrameIndex error:{e}");
            }
            finally
            {
                _forceUpdateCurrentFrameIndex = false;
            }
        }

        /// <summary>
        /// Recording by id and file name is not supported here and always throws.
        /// </summary>
        public bool SetRecord(string id, string fileName)
        {
            throw new InvalidOperationException("Do not call this method");
        }

        private void OnProcessorPropertyChanged(object sender, EventArgs eventArgs)
        {
            if (_currentImage != null)
            {
                var processed = (sender as IImageProcessorManager).Process(_currentImage);
                Image = processed;
            }
        }

        /// <summary>
        /// Order matters: Release stops any running loop first, the channel and indices are then
        /// bound, PlayFrame loads the start frame, and only then does CinePlayer.Reset read the new
        /// frames. Returns false, after logging, if any step throws.
        /// </summary>
        public bool SetRecord(IVidDisplayChannel displayChannel, int startframeIndex, int endFrameIndex,
            AlsarenVisual alsarenVisual)
        {
            try
            {
                Release();
                ClipImageId = null;
                ImageFilePath = null;
                ImageFirstRunTimestamp = DateTime.Now;
                _displayChannel = displayChannel;
                AllowMeasure = true;

                _currentFrameIndex = startframeIndex;
                _customizedStartFrameIndex = startframeIndex;
                _customizedEndFrameIndex = endFrameIndex;
                PlayFrame(startframeIndex);
                CinePlayer?.Reset();
                return true;
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"LorvizoReplayVisual.SetRecord failed. {e}");
                return false;
            }
        }

        /// <summary>
        /// 播放首帧
        /// </summary>
        private void PlayFirstFrame()
        {
            // Forces a reload of frame 0 whenever the channel has images.
            if (_displayChannel.ImageCount > 0)
            {
                ForceUpdateCurrentFrameIndex(0);
            }
        }

        /// <summary>
        /// An index at or beyond ImageCount is ignored here; a negative index is rejected inside
        /// the CurrentFrameIndex setter.
        /// </summary>
        private void PlayFrame(int frameIndex)
        {
            if (_displayChannel.ImageCount > 0 && frameIndex < _displayChannel.ImageCount)
            {
                ForceUpdateCurrentFrameIndex(frameIndex);
            }
        }

        /// <summary>
        /// Forces the player back to AutoPause, without its manual-state rules, and clears the
        /// record identifiers. The channel and frame indices are kept.
        /// </summary>
        public void Release()
        {
            (CinePlayer as ThirdDicomCinePlayer)?.ResetState();
            ClipImageId = null;
            ImageFilePath = null;
        }

        protected virtual void OnImageChanged()
        {
            ImageChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnStateChanged()
        {
            StateChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnActiveChanged()
        {
            IsActiveChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Unsubscribes from processor changes before clearing Image and stopping the player loop.
        /// </summary>
        public void Dispose()
        {
            if (_imageProcessorManager != null)
            {
                _imageProcessorManager.ProcessorPropertyChanged -= OnProcessorPropertyChanged;
            }

            Image = null;
            CinePlayer?.Dispose();
        }

        /// <summary>
        /// Decodes encoded image bytes such as PNG or JPEG through WPF's BitmapImage; it does not
        /// accept raw pixel buffers.
        /// </summary>
        private static BitmapSource ConvertToBitmap(byte[] bytes)
        {
            var bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.StreamSource = new MemoryStream(bytes);
            bitmapImage.EndInit();
            return bitmapImage;
        }
    }
}

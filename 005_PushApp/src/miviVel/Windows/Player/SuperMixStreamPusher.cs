/*
 * Builds a six-layer composite video through a native publisher handle and pushes it to a URL. The
 * layers are a solid fill, a background image, screen capture, a remote terminal, a guest and a
 * camera, at indexes 0 to 5. The constructor opens the handle, derives the output size from the
 * primary screen, builds and registers the layer configs, then posts the background picture on a
 * worker thread. Callers feed ARGB frames through the Post*Data methods, switch layers with the
 * Enable properties, and call Start and Stop to publish. Every layer toggle re-runs UpdateRegion,
 * which recomputes all enabled rectangles because the camera's placement depends on the content
 * layers. Close, reached through Dispose, the finalizer or RestartPusher, tears the handle down in
 * a fixed order, and the static Init, UnInit and log-path methods act on the SDK as a whole.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using PushApp.Helpers;
using Alsaren.miviVel.Push.Configuration;

#endregion

namespace miviVel.Windows.Player
{
    /// <summary>
    /// Each native call picks the x64 or x86 binding from Environment.Is64BitProcess. A nonzero
    /// result counts as failure, which usually means an InvalidOperationException. The managed
    /// configs and regions are kept so that a reopened handle can be rebuilt from them.
    /// </summary>
    public class SuperMixStreamPusher
    {
        #region Private

        /// <summary>
        /// Zero means no open handle. Close resets it to zero, and SetEnablePreviewState skips
        /// every native call while it is zero.
        /// </summary>
        private IntPtr PusherHandle = IntPtr.Zero;
        /// <summary>
        /// The delegate is kept in a field so it stays reachable while native code may still call
        /// it. Close clears it, so the next preview toggle registers it again on the new handle.
        /// </summary>
        private NT.NT_PB_SDKVideoPreviewImageCallBack _previewCallback;
        /// <summary>
        /// This is bound once in the constructor and handed to NT_PB_SetEventCallBack on each
        /// InitPusher. The field keeps the delegate alive for as long as the native side holds it.
        /// </summary>
        private readonly NT.NT_PB_SDKEventCallBack _eventCallBack;

        /// <summary>
        /// One array is reused for every preview frame and is resized only when the frame's byte
        /// length changes. Handlers of PreviewImageReceived therefore receive the same array, which
        /// the next frame overwrites.
        /// </summary>
        private byte[] _previewBuffer = new byte[] { };
        private FrameRateMode _frameRate;
        private ResolutionMode _resolution;
        private bool _disposed;
        private bool _enablePreview;
        private int _audioIndex = 0;
        /// <summary>
        /// SetResolution sets these, always rounded up to a multiple of 4. Layer configs, regions
        /// and bitrate tiers all read them.
        /// </summary>
        protected int OutputWidth;
        protected int OutputHeight;
        /// <summary>
        /// SetFrameRate caps this at 15, and Start caps it again before the bitrate is picked.
        /// </summary>
        protected int OutputFrameRate;
        private bool _isMute = false;
        /// <summary>
        /// Each constant is the index given to the layer config and to NT_PB_EnableLayer,
        /// NT_PB_UpdateLayerRegion and NT_PB_PostLayerImage, so the same index must be used
        /// everywhere for one layer.
        /// </summary>
        private const int RGBLayerIndex = 0;
        private const int BackgroundLayerIndex = 1;
        private const int ScreenLayerIndex = 2;
        private const int TerminalLayerIndex = 3;
        private const int GuestLayerIndex = 4;
        private const int CameraLayerIndex = 5;
        /// <summary>
        /// These values go into each config's type_ and into NT_PB_AddLayerConfig. InitLayerConfig
        /// compares type_ against them to tell whether a config has been built yet, because a
        /// default struct holds none of them.
        /// </summary>
        private const int ScreenLayerType = 1;
        private const int RGBARectangleLayerType = 3;
        private const int ExternalVideoFrameLayerType = 5;
        /// <summary>
        /// This is the format code written into every posted image. It goes with the
        /// 4-bytes-per-pixel stride that CopyData sets.
        /// </summary>
        private const int ArgbImageFormat = 2;
        /// <summary>
        /// EventCallback maps these four native event ids to LiveStatus values and ignores every
        /// other id.
        /// </summary>
        private const uint ConnectingEventId = 0x02000002;
        private const uint ConnectionFailedEventId = 0x02000003;
        private const uint ConnectedEventId = 0x02000004;
        private const uint DisconnectedEventId = 0x02000005;
        /// <summary>
        /// Each of these is created on the first frame for its layer and then reused, and it is
        /// resized only when a frame's byte length differs. The background post uses its own
        /// short-lived instance.
        /// </summary>
        private PostFrameInfo _terminalFrameInfo = null;
        private PostFrameInfo _cameraFrameInfo = null;
        private PostFrameInfo _guestFrameInfo = null;
        /// <summary>
        /// These cap exception logging at three entries in a row per counter. A post that gets past
        /// the native call resets its counter to zero.
        /// </summary>
        private int _terminalErrorCount = 0;
        private int _cameraErrorCount = 0;


        /// <summary>
        /// The path is kept so that RestartPusher can post the same picture to a new handle.
        /// </summary>
        private string _backgroundImageFilePath;
        /// <summary>
        /// SetResolution sets the camera size to a quarter of the output width, with a 4:3 height,
        /// both aligned to 4. Side-by-side layouts subtract this width from the content area.
        /// </summary>
        private int _cameraWidth;
        private int _cameraHeight;
        /// <summary>
        /// These default to the output size and are replaced by SetRemoteResolution. UpdateRegion
        /// uses only their ratio.
        /// </summary>
        private int _remoteTerminalWidth;
        private int _remoteTerminalHeight;
        /// <summary>
        /// SetGuestResolution sets these, and UpdateRegion uses only their ratio to fit the guest
        /// layer.
        /// </summary>
        private int _guestWidth;
        private int _guestHeight;
        /// <summary>
        /// UpdateRegion multiplies every layer rectangle by this factor and centres the result. At
        /// 1.0 the layers use the full output.
        /// </summary>
        private double _pushImageRate = 1.0;
        /// <summary>
        /// This sets the corner or side of the output that the camera layer takes. The BottomLeft
        /// and BottomRight values also narrow the screen, guest and terminal areas.
        /// </summary>
        private CameraRegion _cameraRegionSide;
        /// <summary>
        /// The rectangles are kept in fields because NT_PB_UpdateLayerRegion takes them by ref. The
        /// camera placement also reads the y of the screen, terminal or guest region.
        /// </summary>
        private NT.NT_PB_RectRegion _cameraRegion;
        private NT.NT_PB_RectRegion _terminalRegion;
        private NT.NT_PB_RectRegion _screenRegion;
        private NT.NT_PB_RectRegion _guestRegion;
        /// <summary>
        /// These describe the six layers for NT_PB_AddLayerConfig. The Enable properties update
        /// each config's enable_, so a rebuilt handle gets the layers back in their current on or
        /// off state.
        /// </summary>
        private NT.NT_PB_RGBARectangleLayerConfig _rgbLayerConfig;
        private NT.NT_PB_ExternalVideoFrameLayerConfig _imageLayerConfig;
        private NT.NT_PB_ScreenLayerConfig _screenLayerConfig;
        private NT.NT_PB_ExternalVideoFrameLayerConfig _guestLayerConfig;
        private NT.NT_PB_ExternalVideoFrameLayerConfig _remoteTerminalLayerConfig;
        private NT.NT_PB_ExternalVideoFrameLayerConfig _cameraLayerConfig;
        /// <summary>
        /// This is true only after SetLayers has added all six layers, and Close sets it back to
        /// false. The Post*Data methods drop frames while it is false.
        /// </summary>
        private bool _layerInited;
        /// <summary>
        /// These flags mirror the native enable state of each layer. UpdateRegion reads them
        /// through the properties.
        /// </summary>
        private bool _enableScreen;
        private bool _enableCamera;
        private bool _enableTerminal;
        private bool _guestFramePull;
        private GuestInfo _guestInfo;

        /// <summary>
        /// The setter acts only on a change. NT_PB_EnableLayer runs first, and the field and config
        /// change only if that call succeeds, so a throw leaves the managed state unchanged.
        /// UpdateRegion then runs because the camera position depends on which content layers are
        /// on.
        /// </summary>
        public bool EnableScreen
        {
            get => _enableScreen;
            set
            {
                if (_enableScreen != value)
                {
                    var r = Environment.Is64BitProcess
                        ? NT.NTSmartPublisherSDK_x64.NT_PB_EnableLayer(PusherHandle, 0, ScreenLayerIndex, value ? 1 : 0)
                        : NT.NTSmartPublisherSDK_x86.NT_PB_EnableLayer(PusherHandle, 0, ScreenLayerIndex, value ? 1 : 0);
                    if (r != 0)
                        throw new InvalidOperationException($"EnableScreen failed.value:{value}");
                    _enableScreen = value;
                    _screenLayerConfig.base_.enable_ = _enableScreen ? 1 : 0;
                    UpdateRegion();
                }
            }
        }

        /// <summary>
        /// This follows the same pattern as EnableScreen for the camera layer. Switching the camera
        /// also changes the width left for the screen, guest and terminal layers when the corner is
        /// BottomLeft or BottomRight.
        /// </summary>
        public bool EnableCamera
        {
            get => _enableCamera;
            set
            {
                if (_enableCamera != value)
                {
                    var r = Environment.Is64BitProcess
                        ? NT.NTSmartPublisherSDK_x64.NT_PB_EnableLayer(PusherHandle, 0, CameraLayerIndex, value ? 1 : 0)
                        : NT.NTSmartPublisherSDK_x86.NT_PB_EnableLayer(PusherHandle, 0, CameraLayerIndex, value ? 1 : 0);
                    if (r != 0)
                        throw new InvalidOperationException($"EnableCamera failed.value:{value}");

                    _enableCamera = value;
                    _cameraLayerConfig.base_.enable_ = _enableCamera ? 1 : 0;
                    UpdateRegion();
                }
            }
        }

        /// <summary>
        /// This follows the same pattern for the remote terminal layer. PostTerminalData drops
        /// frames while this is false.
        /// </summary>
        public bool EnableTerminal
        {
            get => _enableTerminal;
            set
            {
                if (_enableTerminal != value)
                {
                    var r = Environment.Is64BitProcess
                        ? NT.NTSmartPublisherSDK_x64.NT_PB_EnableLayer(PusherHandle, 0, TerminalLayerIndex, value ? 1 : 0)
                        : NT.NTSmartPublisherSDK_x86.NT_PB_EnableLayer(PusherHandle, 0, TerminalLayerIndex, value ? 1 : 0);
                    if (r != 0)
                        throw new InvalidOperationException($"EnableTerminal failed.value:{value}");

                    _enableTerminal = value;
                    _remoteTerminalLayerConfig.base_.enable_ = _enableTerminal ? 1 : 0;
                    UpdateRegion();
                }
            }
        }

        /// <summary>
        /// This follows the same pattern for the guest layer. UpdateRegion fits this layer to the
        /// ratio given by SetGuestResolution.
        /// </summary>
        public bool EnableGuestFramePull
        {
            get => _guestFramePull;
            set
            {
                if (_guestFramePull != value)
                {
                    var r = Environment.Is64BitProcess
                        ? NT.NTSmartPublisherSDK_x64.NT_PB_EnableLayer(PusherHandle, 0, GuestLayerIndex, value ? 1 : 0)
                        : NT.NTSmartPublisherSDK_x86.NT_PB_EnableLayer(PusherHandle, 0, GuestLayerIndex, value ? 1 : 0);
                    if (r != 0)
                        throw new InvalidOperationException($"EnableGuestFramePull failed.value:{value}");

                    _guestFramePull = value;
                    _guestLayerConfig.base_.enable_ = _guestFramePull ? 1 : 0;

                    UpdateRegion();
                }
            }
        }

        #endregion

        #region ctor&dtor

        /// <summary>
        /// The order matters. _eventCallBack must be set before InitPusher registers it. InitPusher
        /// opens the handle and sets Resolution, which computes the sizes that InitRegion and
        /// InitLayerConfig read. SetLayers needs both the handle and the configs, and the
        /// background post targets a layer that only exists after SetLayers. Any failing native
        /// call throws out of the constructor.
        /// </summary>
        public SuperMixStreamPusher(string pushUrl, int audioDeviceId, CameraRegion cameraRegion, double imageRate, string backgroundPath, AudioMode audioMode = AudioMode.Normal)
        {
            PusherHandle = IntPtr.Zero;
            PushUrl = pushUrl;
            _cameraRegionSide = cameraRegion;
            _pushImageRate = imageRate;
            _backgroundImageFilePath = backgroundPath;
            _eventCallBack = EventCallback;
            InitPusher(audioDeviceId, audioMode);
            InitRegion();
            InitLayerConfig();
            SetLayers();
            SetBackgroundPath(_backgroundImageFilePath);
        }

        #region Private

        /// <summary>
        /// This opens a new native handle and configures its audio. It also runs from RestartPusher
        /// after Close, so it must not assume a fresh object.
        /// </summary>
        private void InitPusher(int audioDeviceId, AudioMode audioMode)
        {
            PushLogger.WriteLineInfo("Begin Init");

            _audioIndex = audioDeviceId;
            AudioMode = audioMode;
            // These two values are passed to NT_PB_Open as the channel layout and the audio source
            // type. Normal and any mode not listed in the switch keep deviceType 0.
            uint channelLayout = 3;
            uint deviceType = 0;
            switch (audioMode)
            {
                case AudioMode.AudioDevice:
                deviceType = 2;
                break;
                case AudioMode.Loudback:
                deviceType = 1;
                break;
                case AudioMode.Default:
                deviceType = 3;
                break;
            }

            PushLogger.WriteLineInfo($"Set Audio Mode:{audioMode}");

            var r = Environment.Is64BitProcess
                ? NT.NTSmartPublisherSDK_x64.NT_PB_Open(ref PusherHandle, channelLayout, deviceType, 0, IntPtr.Zero)
                : NT.NTSmartPublisherSDK_x86.NT_PB_Open(ref PusherHandle, channelLayout, deviceType, 0, IntPtr.Zero);

            if (r != 0)
                throw new InvalidOperationException("Open pusher failed.");
            PushLogger.WriteLineInfo($"PusherHandle:{PusherHandle}");

            // The event callback is registered right after open, so connection events from the
            // first Start reach StatusChanged.
            r = Environment.Is64BitProcess
                ? NT.NTSmartPublisherSDK_x64.NT_PB_SetEventCallBack(PusherHandle, IntPtr.Zero, _eventCallBack)
                : NT.NTSmartPublisherSDK_x86.NT_PB_SetEventCallBack(PusherHandle, IntPtr.Zero, _eventCallBack);
            if (r != 0)
                throw new InvalidOperationException("Register event callback failed.");

            // Only modes other than Normal and AudioDevice get an input device, noise suppression
            // and AGC set here.
            if (audioMode != AudioMode.Normal && audioMode != AudioMode.AudioDevice)
            {
                PushLogger.WriteLineInfo($"Set Audio Device Id:{audioDeviceId}");
                // A negative id skips the device selection, but noise suppression and AGC below
                // are still applied.
                if (audioDeviceId >= 0)
                {
                    r = Environment.Is64BitProcess
                        ? NT.NTSmartPublisherSDK_x64.NT_PB_SetAuidoInputDeviceId(PusherHandle, (uint)audioDeviceId)
                        : NT.NTSmartPublisherSDK_x86.NT_PB_SetAuidoInputDeviceId(PusherHandle, (uint)audioDeviceId);
                    if (r != 0)
                        throw new InvalidOperationException("Set audio device failed.");
                }
                r = Environment.Is64BitProcess
                    ? NT.NTSmartPublisherSDK_x64.NT_PB_SetNoiseSuppression(PusherHandle, 1)
                    : NT.NTSmartPublisherSDK_x86.NT_PB_SetNoiseSuppression(PusherHandle, 1);
                if (r != 0)
                    throw new InvalidOperationException("Set noise suppression failed.");
                // IsAGC is read only here, so a later change to it takes effect only when
                // RestartPusher reopens the handle.
                var isAgc = IsAGC ? 1 : 0;
                r = Environment.Is64BitProcess
                    ? NT.NTSmartPublisherSDK_x64.NT_PB_SetAGC(PusherHandle, isAgc)
                    : NT.NTSmartPublisherSDK_x86.NT_PB_SetAGC(PusherHandle, isAgc);
                if (r != 0)
                    throw new InvalidOperationException("Set AGC failed.");
            }

            // These go through the property setters, which act only when the value changes. On a
            // restart the modes already hold these values, so the sizes computed earlier are kept.
            FrameRate = FrameRateMode.Originality;
            Resolution = ResolutionMode.Custom;
            PushLogger.WriteLineInfo("End Init");

        }

        /// <summary>
        /// The mode picks 10, 15 or 25 fps, and the cap below turns 25 into 15. Originality, Custom
        /// and any unlisted mode all end at 15 fps.
        /// </summary>
        private void SetFrameRate(FrameRateMode frameRate)
        {
            switch (frameRate)
            {
                case FrameRateMode.Low:
                OutputFrameRate = 10;
                break;
                case FrameRateMode.Originality:
                OutputFrameRate = 15;
                break;
                case FrameRateMode.Custom:
                OutputFrameRate = 25;
                break;
                default:
                OutputFrameRate = 15;
                break;
            }

            if (OutputFrameRate > 15)
            {
                OutputFrameRate = 15;
            }

            var r = Environment.Is64BitProcess
                ? NT.NTSmartPublisherSDK_x64.NT_PB_SetFrameRate(PusherHandle, (uint)OutputFrameRate)
                : NT.NTSmartPublisherSDK_x86.NT_PB_SetFrameRate(PusherHandle, (uint)OutputFrameRate);
            if (r != 0)
                throw new InvalidOperationException("Set frame rate failed.");
        }

        /// <summary>
        /// The mode picks a target height. The primary screen's size is scaled down to that height
        /// while keeping its ratio, then aligned to 4. For example, a 1920x1080 screen with
        /// Original gives 1280x720, a camera width of 320 and a camera height of 240.
        /// </summary>
        private void SetResolution(ResolutionMode resolution)
        {

            try
            {
                var outHeight = 0;
                switch (resolution)
                {
                    case ResolutionMode.Low:
                    outHeight = 480;
                    break;
                    case ResolutionMode.Original:
                    outHeight = 720;
                    break;
                    case ResolutionMode.Custom:
                    outHeight = 1080;
                    break;
                    case ResolutionMode._960X540:
                    outHeight = 540;
                    break;
                    default:
                    outHeight = 720;
                    break;
                }

                // The ratio is taken from the primary screen, so the output keeps that screen's
                // shape.
                var radio = (System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width * 1.0) / System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
                OutputWidth = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
                OutputHeight = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
                // A screen no taller than the target keeps its own size, so the output is never
                // scaled up.
                if (OutputHeight > outHeight)
                {
                    OutputHeight = outHeight;
                    OutputWidth = (int)(outHeight * radio);
                }

                // Rounding up to a multiple of 4 turns 1281 into 1284 and leaves 1280 unchanged.
                OutputWidth = ByteAlign(OutputWidth, 4);
                OutputHeight = ByteAlign(OutputHeight, 4);
                // The camera width is a quarter of the output width and the height is three
                // quarters of that. A 1280-wide output gives 320x240.
                _cameraWidth = ByteAlign(OutputWidth / 4, 4);
                _cameraHeight = ByteAlign((_cameraWidth * 3) / 4, 4);
                // The remote terminal ratio defaults to the output's ratio until
                // SetRemoteResolution supplies the real one.
                _remoteTerminalWidth = OutputWidth;
                _remoteTerminalHeight = OutputHeight;
                PushLogger.WriteLineInfo($"ScreenSize:{OutputWidth},{OutputHeight},ResolutionMode:{resolution}");
            }
            catch (Exception ex)
            {
                // Errors are only logged, and any size fields set before the failure keep their
                // values.
                PushLogger.WriteLineError($"Set Resolution Error:{ex}");
            }
        }

        /// <summary>
        /// These are the starting rectangles. Screen, terminal and guest cover the whole output,
        /// and the camera starts at 640x480. UpdateRegion replaces them once layers are enabled.
        /// </summary>
        private void InitRegion()
        {
            _screenRegion = new NT.NT_PB_RectRegion
            {
                x_ = 0,
                y_ = 0,
                width_ = OutputWidth,
                height_ = OutputHeight
            };
            _terminalRegion = new NT.NT_PB_RectRegion
            {
                x_ = 0,
                y_ = 0,
                width_ = OutputWidth,
                height_ = OutputHeight
            };
            _cameraRegion = new NT.NT_PB_RectRegion
            {
                x_ = 0,
                y_ = 0,
                width_ = 640,
                height_ = 480
            };
            _guestRegion = new NT.NT_PB_RectRegion
            {
                x_ = 0,
                y_ = 0,
                width_ = OutputWidth,
                height_ = OutputHeight
            };
        }

        /// <summary>
        /// A config is built only while its type_ does not yet hold the expected type, so a restart
        /// reuses the existing configs together with their enable_ values. The fill and background
        /// layers start enabled, and the screen, terminal, guest and camera layers start disabled.
        /// </summary>
        private void InitLayerConfig()
        {
            // The fill layer covers the whole output with red, green, blue and alpha all set to
            // zero.
            if (_rgbLayerConfig.base_.type_ != RGBARectangleLayerType)
            {
                _rgbLayerConfig = new NT.NT_PB_RGBARectangleLayerConfig
                {
                    base_ =
                    {
                        type_ = RGBARectangleLayerType,
                        index_ = RGBLayerIndex,
                        enable_ = 1,
                        region_ =
                        {
                            x_ = 0,
                            y_ = 0,
                            width_ = OutputWidth,
                            height_ = OutputHeight
                        }
                    }
                };
                PushLogger.WriteLineInfo($"OutputWidth:{OutputWidth} OutputHeight:{OutputHeight}");
                // offset_ and cb_size_ give the native side the position of base_ in the struct
                // and the struct's byte size, taken through Marshal so they match the marshalled
                // layout.
                _rgbLayerConfig.base_.offset_ = Marshal.OffsetOf(_rgbLayerConfig.GetType(), "base_").ToInt32();
                _rgbLayerConfig.base_.cb_size_ = (uint)Marshal.SizeOf(_rgbLayerConfig);
                _rgbLayerConfig.red_ = 0;
                _rgbLayerConfig.green_ = 0;
                _rgbLayerConfig.blue_ = 0;
                _rgbLayerConfig.alpha_ = 0;
            }

            // The background layer is an external-frame layer over the whole output, fed by
            // SetBackgroundPath.
            if (_imageLayerConfig.base_.type_ != ExternalVideoFrameLayerType)
            {
                _imageLayerConfig = new NT.NT_PB_ExternalVideoFrameLayerConfig
                {
                    base_ =
                    {
                        type_ = ExternalVideoFrameLayerType,
                        index_ = BackgroundLayerIndex,
                        enable_ = 1,
                        region_ =
                        {
                            x_ = 0,
                            y_ = 0,
                            width_ = OutputWidth,
                            height_ = OutputHeight
                        }
                    }
                };

                _imageLayerConfig.base_.offset_ = Marshal.OffsetOf(_imageLayerConfig.GetType(), "base_").ToInt32();
                _imageLayerConfig.base_.cb_size_ = (uint)Marshal.SizeOf(_imageLayerConfig);
            }

            // The screen layer takes its starting rectangle from _screenRegion.
            if (_screenLayerConfig.base_.type_ != ScreenLayerType)
            {
                _screenLayerConfig = new NT.NT_PB_ScreenLayerConfig
                {
                    base_ =
                    {
                        type_ = ScreenLayerType,
                        index_ = ScreenLayerIndex,
                        enable_ = 0,
                        region_ = _screenRegion
                    }
                };

                _screenLayerConfig.base_.offset_ = Marshal.OffsetOf(_screenLayerConfig.GetType(), "base_").ToInt32();
                _screenLayerConfig.base_.cb_size_ = (uint)Marshal.SizeOf(_screenLayerConfig);
            }
            // The terminal, guest and camera layers are external-frame layers fed by the Post*Data
            // methods.
            if (_remoteTerminalLayerConfig.base_.type_ != ExternalVideoFrameLayerType)
            {
                _remoteTerminalLayerConfig = new NT.NT_PB_ExternalVideoFrameLayerConfig
                {
                    base_ =
                    {
                        type_ = ExternalVideoFrameLayerType,
                        index_ = TerminalLayerIndex,
                        enable_ = 0,
                        region_ = _terminalRegion
                    }
                };

                _remoteTerminalLayerConfig.base_.offset_ = Marshal.OffsetOf(_remoteTerminalLayerConfig.GetType(), "base_").ToInt32();
                _remoteTerminalLayerConfig.base_.cb_size_ = (uint)Marshal.SizeOf(_remoteTerminalLayerConfig);
            }
            if (_guestLayerConfig.base_.type_ != ExternalVideoFrameLayerType)
            {
                _guestLayerConfig = new NT.NT_PB_ExternalVideoFrameLayerConfig
                {
                    base_ =
                    {
                        type_ = ExternalVideoFrameLayerType,
                        index_ = GuestLayerIndex,
                        enable_ = 0,
                        region_ = _guestRegion
                    }
                };

                _guestLayerConfig.base_.offset_ = Marshal.OffsetOf(_guestLayerConfig.GetType(), "base_").ToInt32();
                _guestLayerConfig.base_.cb_size_ = (uint)Marshal.SizeOf(_guestLayerConfig);
            }
            if (_cameraLayerConfig.base_.type_ != ExternalVideoFrameLayerType)
            {
                _cameraLayerConfig = new NT.NT_PB_ExternalVideoFrameLayerConfig
                {
                    base_ =
                    {
                        type_ = ExternalVideoFrameLayerType,
                        index_ = CameraLayerIndex,
                        enable_ = 0,
                        region_ = _cameraRegion
                    }
                };

                _cameraLayerConfig.base_.offset_ = Marshal.OffsetOf(_cameraLayerConfig.GetType(), "base_").ToInt32();
                _cameraLayerConfig.base_.cb_size_ = (uint)Marshal.SizeOf(_cameraLayerConfig);
            }
        }


        /// <summary>
        /// This removes any layers already on the handle and then adds all six from the managed
        /// configs. _layerInited becomes true only if every add succeeds, so a throw part-way
        /// leaves frame posts disabled.
        /// </summary>
        private void SetLayers()
        {
            PushLogger.WriteLineInfo("Clear all layers");
            var rTemp = Environment.Is64BitProcess
                ? NT.NTSmartPublisherSDK_x64.NT_PB_ClearLayersConfig(PusherHandle, 0, 0, IntPtr.Zero)
                : NT.NTSmartPublisherSDK_x86.NT_PB_ClearLayersConfig(PusherHandle, 0, 0, IntPtr.Zero);
            if (rTemp != 0)
                throw new InvalidOperationException("Clear all layers failed.");

            SetRGBLayer();
            SetImageLayer();
            SetScreenLayer();
            SetRemoteTerminalLayer();
            SetGuestTerminalLayer();
            SetCameraLayer();
            _layerInited = true;
            PushLogger.WriteLineInfo("Set layers Finished");
        }

        /// <summary>
        /// Each Set*Layer method copies its config into a temporary unmanaged block and passes the
        /// pointer to NT_PB_AddLayerConfig. It frees the block on both the failure path and the
        /// success path.
        /// </summary>
        private void SetGuestTerminalLayer()
        {
            IntPtr intPtr = Marshal.AllocHGlobal(Marshal.SizeOf(_guestLayerConfig));
            Marshal.StructureToPtr(_guestLayerConfig, intPtr, true);
            var r = Environment.Is64BitProcess
                ? NT.NTSmartPublisherSDK_x64.NT_PB_AddLayerConfig(PusherHandle, 0, intPtr, ExternalVideoFrameLayerType, 0, IntPtr.Zero)
                : NT.NTSmartPublisherSDK_x86.NT_PB_AddLayerConfig(PusherHandle, 0, intPtr, ExternalVideoFrameLayerType, 0, IntPtr.Zero);
            if (r != 0)
            {
                Marshal.FreeHGlobal(intPtr);
                throw new InvalidOperationException("SetGuestLayer failed.");
            }
            Marshal.FreeHGlobal(intPtr);
        }

        /// <summary>
        /// This uses the same copy, add and free steps for the solid fill layer, with
        /// RGBARectangleLayerType as the type argument.
        /// </summary>
        private void SetRGBLayer()
        {
            IntPtr intPtr = Marshal.AllocHGlobal(Marshal.SizeOf(_rgbLayerConfig));
            Marshal.StructureToPtr(_rgbLayerConfig, intPtr, true);
            var r = Environment.Is64BitProcess
                ? NT.NTSmartPublisherSDK_x64.NT_PB_AddLayerConfig(PusherHandle, 0, intPtr, RGBARectangleLayerType, 0, IntPtr.Zero)
                : NT.NTSmartPublisherSDK_x86.NT_PB_AddLayerConfig(PusherHandle, 0, intPtr, RGBARectangleLayerType, 0, IntPtr.Zero);
            if (r != 0)
            {
                Marshal.FreeHGlobal(intPtr);
                throw new InvalidOperationException("SetRGBLayer failed.");
            }
            Marshal.FreeHGlobal(intPtr);
        }

        /// <summary>
        /// This uses the same steps for the background image layer.
        /// </summary>
        private void SetImageLayer()
        {
            IntPtr intPtr = Marshal.AllocHGlobal(Marshal.SizeOf(_imageLayerConfig));
            Marshal.StructureToPtr(_imageLayerConfig, intPtr, true);
            var r = Environment.Is64BitProcess
                ? NT.NTSmartPublisherSDK_x64.NT_PB_AddLayerConfig(PusherHandle, 0, intPtr, ExternalVideoFrameLayerType, 0, IntPtr.Zero)
                : NT.NTSmartPublisherSDK_x86.NT_PB_AddLayerConfig(PusherHandle, 0, intPtr, ExternalVideoFrameLayerType, 0, IntPtr.Zero);
            if (r != 0)
            {
                Marshal.FreeHGlobal(intPtr);
                throw new InvalidOperationException("SetImageLayer failed.");
            }
            Marshal.FreeHGlobal(intPtr);
        }

        /// <summary>
        /// This uses the same steps for the screen layer, with ScreenLayerType as the type
        /// argument.
        /// </summary>
        private void SetScreenLayer()
        {
            IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(_screenLayerConfig));
            Marshal.StructureToPtr(_screenLayerConfig, ptr, true);
            var r = Environment.Is64BitProcess
                ? NT.NTSmartPublisherSDK_x64.NT_PB_AddLayerConfig(PusherHandle, 0, ptr, ScreenLayerType, 0, IntPtr.Zero)
                : NT.NTSmartPublisherSDK_x86.NT_PB_AddLayerConfig(PusherHandle, 0, ptr, ScreenLayerType, 0, IntPtr.Zero);
            if (r != 0)
            {
                Marshal.FreeHGlobal(ptr);
                throw new InvalidOperationException("SetScreenLayer failed.");
            }
            Marshal.FreeHGlobal(ptr);
        }

        /// <summary>
        /// This uses the same steps for the remote terminal layer.
        /// </summary>
        private void SetRemoteTerminalLayer()
        {
            IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(_remoteTerminalLayerConfig));
            Marshal.StructureToPtr(_remoteTerminalLayerConfig, ptr, true);
            var r = Environment.Is64BitProcess
                ? NT.NTSmartPublisherSDK_x64.NT_PB_AddLayerConfig(PusherHandle, 0, ptr, ExternalVideoFrameLayerType, 0, IntPtr.Zero)
                : NT.NTSmartPublisherSDK_x86.NT_PB_AddLayerConfig(PusherHandle, 0, ptr, ExternalVideoFrameLayerType, 0, IntPtr.Zero);
            if (r != 0)
            {
                Marshal.FreeHGlobal(ptr);
                throw new InvalidOperationException("SetRemoteTerminalLayer failed.");
            }
            Marshal.FreeHGlobal(ptr);
        }

        /// <summary>
        /// This uses the same steps for the camera layer.
        /// </summary>
        private void SetCameraLayer()
        {
            IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(_cameraLayerConfig));
            Marshal.StructureToPtr(_cameraLayerConfig, ptr, true);
            var r = Environment.Is64BitProcess
                ? NT.NTSmartPublisherSDK_x64.NT_PB_AddLayerConfig(PusherHandle, 0, ptr, ExternalVideoFrameLayerType, 0, IntPtr.Zero)
                : NT.NTSmartPublisherSDK_x86.NT_PB_AddLayerConfig(PusherHandle, 0, ptr, ExternalVideoFrameLayerType, 0, IntPtr.Zero);
            if (r != 0)
            {
                Marshal.FreeHGlobal(ptr);
                throw new InvalidOperationException("SetCameraLayer fail");
            }
            Marshal.FreeHGlobal(ptr);
        }

        /// <summary>
        /// This throws while pushing. The preview callback is registered once per open handle, and
        /// then preview is started or stopped. While the handle is zero, no native call is made.
        /// </summary>
        private void SetEnablePreviewState(bool enablePreview)
        {
            CheckIsPushing();
            // Close clears _previewCallback, so a reopened handle gets the callback registered
            // again here.
            if (_previewCallback == null && PusherHandle != IntPtr.Zero)
            {
                _previewCallback = PriviewCallback;
                var r = Environment.Is64BitProcess
                    ? NT.NTSmartPublisherSDK_x64.NT_PB_SetVideoPreviewImageCallBack(PusherHandle, 1, IntPtr.Zero, _previewCallback)
                    : NT.NTSmartPublisherSDK_x86.NT_PB_SetVideoPreviewImageCallBack(PusherHandle, 1, IntPtr.Zero, _previewCallback);
                if (r != 0)
                    throw new InvalidOperationException("Register preview callback failed.");
            }

            if (enablePreview)
            {
                if (PusherHandle != IntPtr.Zero)
                {
                    var r = Environment.Is64BitProcess
                        ? NT.NTSmartPublisherSDK_x64.NT_PB_StartPreview(PusherHandle, 0, IntPtr.Zero)
                        : NT.NTSmartPublisherSDK_x86.NT_PB_StartPreview(PusherHandle, 0, IntPtr.Zero);
                    if (r != 0)
                        throw new InvalidOperationException("Start preview failed.");
                }
            }
            else
            {
                if (PusherHandle != IntPtr.Zero)
                {
                    var r = Environment.Is64BitProcess
                        ? NT.NTSmartPublisherSDK_x64.NT_PB_StopPreview(PusherHandle)
                        : NT.NTSmartPublisherSDK_x86.NT_PB_StopPreview(PusherHandle);
                    if (r != 0)
                        throw new InvalidOperationException("Stop preview failed.");
                }
            }
        }

        /// <summary>
        /// The value is 1 to mute and 0 to unmute. Only the IsMute setter calls this.
        /// </summary>
        private void SetMute(int value)
        {
            var r = Environment.Is64BitProcess
               ? NT.NTSmartPublisherSDK_x64.NT_PB_SetMute(PusherHandle, value)
               : NT.NTSmartPublisherSDK_x86.NT_PB_SetMute(PusherHandle, value);
            if (r != 0)
                throw new InvalidOperationException("Start mic mute failed.");
        }

        /// <summary>
        /// This guards Resolution, FrameRate and preview toggling against changes during a live
        /// push.
        /// </summary>
        private void CheckIsPushing()
        {
            if (IsPushing)
                throw new InvalidOperationException("Can not update property when it is pushing.");
        }

        /// <summary>
        /// A path that does not exist does nothing. Otherwise a thread-pool task decodes the file
        /// as 32-bit ARGB and posts it to the background layer, and the method returns before that
        /// finishes. Failures are logged inside the task and never reach the caller.
        /// </summary>
        private void SetBackgroundPath(string path)
        {
            if (File.Exists(path))
            {
                Task.Run(() =>
                {
                    try
                    {
                        using (var bmp = new System.Drawing.Bitmap(path))
                        {
                            // The buffer needs four bytes per pixel, so a 1920x1080 picture needs
                            // 8,294,400 bytes.
                            int bytell = bmp.Width * bmp.Height * 4;
                            byte[] data = new byte[bytell];
                            var source = bmp.LockBits(new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                            // A single copy of width*height*4 bytes works because a
                            // Format32bppArgb row is exactly width*4 bytes, with no padding
                            // between rows.
                            Marshal.Copy(source.Scan0, data, 0, bytell);
                            bmp.UnlockBits(source);

                            using (PostFrameInfo _postFrameInfo = new PostFrameInfo(bytell))
                            {
                                var img = _postFrameInfo.CopyData(data, bmp.Width, bmp.Height);
                                //错误重试5次
                                for (int i = 0; i < 5; i++)
                                {
                                    var r = Environment.Is64BitProcess
                                        ? NT.NTSmartPublisherSDK_x64.NT_PB_PostLayerImage(PusherHandle, 0, BackgroundLayerIndex, ref img, 0, IntPtr.Zero)
                                        : NT.NTSmartPublisherSDK_x86.NT_PB_PostLayerImage(PusherHandle, 0, BackgroundLayerIndex, ref img, 0, IntPtr.Zero);
                                    // Success ends the loop early. Otherwise the warning and the
                                    // one-second pause repeat until the fifth attempt.
                                    if (r == 0)
                                        break;
                                    PushLogger.WriteLineWarn($"Set Background Image Fail,{i + 1}");
                                    Thread.Sleep(1000);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        PushLogger.WriteLineError($"Post Background Image Error:{ex}");
                    }
                });

            }
        }

        /// <summary>
        /// This recomputes each enabled layer's rectangle and sends it to the native side. Screen,
        /// guest and terminal are handled before the camera because the camera's BottomLeft and
        /// BottomRight placement copies their y. Any exception is logged and stops the remaining
        /// layers.
        /// </summary>
        private void UpdateRegion()
        {
            try
            {
                // When the camera is enabled at BottomLeft or BottomRight, the screen gives up the
                // camera width, keeps the output ratio and is centred vertically. At BottomLeft it
                // also shifts right by the camera width. For a 1280x720 output and a 320 camera
                // this gives 960x540, with a top of 90 and a left of 320 at BottomLeft.
                if (EnableScreen)
                {
                    //截图布局
                    var radio = OutputWidth * 1f / OutputHeight;
                    var width = OutputWidth;
                    var height = OutputHeight;
                    int tmpLeftWidth = 0;
                    int tmpTopHeight = 0;
                    if (_cameraRegionSide == CameraRegion.BottomLeft && EnableCamera)
                    {
                        width = OutputWidth - _cameraWidth;
                        height = (int)(width / radio);
                        tmpLeftWidth = _cameraWidth;
                        tmpTopHeight = (OutputHeight - height) / 2;
                    }
                    else if (_cameraRegionSide == CameraRegion.BottomRight && EnableCamera)
                    {
                        width = OutputWidth - _cameraWidth;
                        height = (int)(width / radio);
                        tmpLeftWidth = 0;
                        tmpTopHeight = (OutputHeight - height) / 2;
                    }
                    else
                    {
                        tmpLeftWidth = 0;
                        tmpTopHeight = 0;
                        width = OutputWidth;
                        height = OutputHeight;
                    }
                    // The scale shrinks the rectangle and centres it in the output. With no camera
                    // and a rate of 0.8 on 1280x720, this gives 1024x576 at left 128 and top 72.
                    var tmpWidth = (int)(width * _pushImageRate);
                    var tmpHeight = (int)(height * _pushImageRate);
                    var left = (OutputWidth - OutputWidth * _pushImageRate) / 2 + tmpLeftWidth * _pushImageRate;
                    var top = (height - tmpHeight) / 2 + tmpTopHeight * _pushImageRate;
                    _screenRegion.x_ = (int)left;
                    _screenRegion.y_ = (int)top;
                    _screenRegion.width_ = tmpWidth;
                    _screenRegion.height_ = tmpHeight;
                    var r = Environment.Is64BitProcess
                        ? NT.NTSmartPublisherSDK_x64.NT_PB_UpdateLayerRegion(PusherHandle, 0, ScreenLayerIndex, ref _screenRegion)
                        : NT.NTSmartPublisherSDK_x86.NT_PB_UpdateLayerRegion(PusherHandle, 0, ScreenLayerIndex, ref _screenRegion);
                    if (r != 0)
                        throw new InvalidOperationException("Update camera Layer Region Fail");
                }

                // The guest frame is fitted into the available area by its own ratio. A wider area
                // pillarboxes it, and a taller area letterboxes it. For a 1280x720 area and a
                // 640x480 guest: 1.78 > 1.33, so the guest is 960x720 at left 160.
                if (EnableGuestFramePull)
                {
                    int tmpLeftWidth = 0;
                    int width;
                    int height;
                    if (_cameraRegionSide == CameraRegion.BottomRight && EnableCamera)
                    {
                        width = OutputWidth - _cameraWidth;
                        height = OutputHeight;
                    }
                    else if (_cameraRegionSide == CameraRegion.BottomLeft && EnableCamera)
                    {
                        width = OutputWidth - _cameraWidth;
                        height = OutputHeight;
                        tmpLeftWidth = _cameraWidth;
                    }
                    else
                    {
                        width = OutputWidth;
                        height = OutputHeight;
                    }
                    var ClientScreenRadio = width * 1f / height;
                    double guestRadio = ((double)_guestWidth / _guestHeight);

                    int guestWidth, guestHeight, left, top;
                    if (ClientScreenRadio > guestRadio)
                    {
                        guestWidth = (int)(guestRadio * height);
                        guestHeight = height;
                        left = (width - guestWidth) / 2 + tmpLeftWidth;
                        top = 0;
                    }
                    else
                    {
                        guestWidth = width;
                        guestHeight = (int)(width / guestRadio);
                        left = tmpLeftWidth;
                        top = (height - guestHeight) / 2;
                    }

                    var tmpWidth = (int)(guestWidth * _pushImageRate);
                    var tmpHeight = (int)(guestHeight * _pushImageRate);
                    var tmpLeft = (OutputWidth - OutputWidth * _pushImageRate) / 2 + left * _pushImageRate;
                    var tmpTop = (guestHeight - tmpHeight) / 2 + top * _pushImageRate;
                    _guestRegion.x_ = (int)tmpLeft;
                    _guestRegion.y_ = (int)tmpTop;
                    _guestRegion.width_ = tmpWidth;
                    _guestRegion.height_ = tmpHeight;

                    var r = Environment.Is64BitProcess
                        ? NT.NTSmartPublisherSDK_x64.NT_PB_UpdateLayerRegion(PusherHandle, 0, GuestLayerIndex, ref _guestRegion)
                        : NT.NTSmartPublisherSDK_x86.NT_PB_UpdateLayerRegion(PusherHandle, 0, GuestLayerIndex, ref _guestRegion);
                    if (r != 0)
                        throw new InvalidOperationException("Update guest Layer Region Fail");
                }

                // This uses the same fitting as the guest layer, with the remote terminal ratio. A
                // 1080x1920 terminal in a 1280x720 area becomes 405x720 at left 437.
                if (EnableTerminal)
                {
                    int tmpLeftWidth = 0;
                    int width;
                    int height;
                    if (_cameraRegionSide == CameraRegion.BottomRight && EnableCamera)
                    {
                        width = OutputWidth - _cameraWidth;
                        height = OutputHeight;
                    }
                    else if (_cameraRegionSide == CameraRegion.BottomLeft && EnableCamera)
                    {
                        width = OutputWidth - _cameraWidth;
                        height = OutputHeight;
                        tmpLeftWidth = _cameraWidth;
                    }
                    else
                    {
                        width = OutputWidth;
                        height = OutputHeight;
                    }
                    var clientScreenRadio = width * 1f / height;
                    double terminalRadio = ((double)_remoteTerminalWidth / _remoteTerminalHeight);

                    int terminalWidth, terminalHeight, left, top;
                    if (clientScreenRadio > terminalRadio)
                    {
                        terminalWidth = (int)(terminalRadio * height);
                        terminalHeight = height;
                        left = (width - terminalWidth) / 2 + tmpLeftWidth;
                        top = 0;
                    }
                    else
                    {
                        terminalWidth = width;
                        terminalHeight = (int)(width / terminalRadio);
                        left = tmpLeftWidth;
                        top = (height - terminalHeight) / 2;
                    }

                    var tmpWidth = (int)(terminalWidth * _pushImageRate);
                    var tmpHeight = (int)(terminalHeight * _pushImageRate);
                    var tmpLeft = (OutputWidth - OutputWidth * _pushImageRate) / 2 + left * _pushImageRate;
                    var tmpTop = (terminalHeight - tmpHeight) / 2 + top * _pushImageRate;
                    _terminalRegion.x_ = (int)tmpLeft;
                    _terminalRegion.y_ = (int)tmpTop;
                    _terminalRegion.width_ = tmpWidth;
                    _terminalRegion.height_ = tmpHeight;
                    var r = Environment.Is64BitProcess
                        ? NT.NTSmartPublisherSDK_x64.NT_PB_UpdateLayerRegion(PusherHandle, 0, TerminalLayerIndex, ref _terminalRegion)
                        : NT.NTSmartPublisherSDK_x86.NT_PB_UpdateLayerRegion(PusherHandle, 0, TerminalLayerIndex, ref _terminalRegion);
                    if (r != 0)
                        throw new InvalidOperationException("Update terminal Layer Region Fail");
                }


                // When any content layer is on, the camera keeps the camera width, takes its
                // height from the configured camera ratio, and sits in the chosen corner. When it
                // is alone, it fills the output height instead.
                if (EnableCamera)
                {
                    int left = 0, top = 0, width = 0, height = 0;
                    if (EnableScreen || EnableTerminal || EnableGuestFramePull)
                    {
                        var cameraSize = CommonConfig.CameraResolution;
                        //统一分辨率
                        width = ByteAlign(_cameraWidth, 4);
                        // A 320 camera width with a configured 640x480 camera gives 320x240.
                        height = ByteAlign((int)((_cameraWidth * 1f) / cameraSize.Width * cameraSize.Height), 4);

                        // Corner formulas start from the centring offset of the scaled output and
                        // add the far-side offset for right or lower corners. At rate 1 on
                        // 1280x720, LowerRight puts a 320x240 camera at 960,480.
                        switch (_cameraRegionSide)
                        {
                            case CameraRegion.UpperLeft:
                            left = (int)((OutputWidth - _pushImageRate * OutputWidth) / 2);
                            top = (int)((OutputHeight - _pushImageRate * OutputHeight) / 2);
                            break;
                            case CameraRegion.LowerLeft:
                            left = (int)((OutputWidth - _pushImageRate * OutputWidth) / 2);
                            top = (int)((OutputHeight - _pushImageRate * OutputHeight) / 2 + (OutputHeight - height) * _pushImageRate);
                            break;
                            case CameraRegion.UpperRight:
                            left = (int)((OutputWidth - _pushImageRate * OutputWidth) / 2 + (OutputWidth - width) * _pushImageRate);
                            top = (int)((OutputHeight - _pushImageRate * OutputHeight) / 2);
                            break;
                            case CameraRegion.LowerRight:
                            left = (int)((OutputWidth - _pushImageRate * OutputWidth) / 2 + (OutputWidth - width) * _pushImageRate);
                            top = (int)((OutputHeight - _pushImageRate * OutputHeight) / 2 + (OutputHeight - height) * _pushImageRate);
                            break;
                            // BottomRight sits at the right edge with its top level with the
                            // screen or terminal rectangle. If neither is on, the top stays 0.
                            case CameraRegion.BottomRight:
                            left = (int)((OutputWidth - _pushImageRate * OutputWidth) / 2 + (OutputWidth - width) * _pushImageRate);
                            if (EnableScreen)
                            {
                                top = _screenRegion.y_;
                            }
                            else if (EnableTerminal)
                            {
                                top = _terminalRegion.y_;
                            }

                            break;
                            // BottomLeft sits at the left edge with its top taken from the screen,
                            // terminal or guest rectangle, in that order.
                            case CameraRegion.BottomLeft:
                            left = (int)((OutputWidth - _pushImageRate * OutputWidth) / 2);
                            if (EnableScreen)
                            {
                                top = _screenRegion.y_;
                            }
                            else if (EnableTerminal)
                            {
                                top = _terminalRegion.y_;
                            }
                            else if (EnableGuestFramePull)
                            {
                                top = _guestRegion.y_;
                            }

                            break;
                        }

                        // Only the size is scaled here, because left and top already include the
                        // rate from the corner formulas.
                        var tmpWidth = (int)(width * _pushImageRate);
                        var tmpHeight = (int)(height * _pushImageRate);
                        _cameraRegion.x_ = left;
                        _cameraRegion.y_ = top;
                        _cameraRegion.width_ = tmpWidth;
                        _cameraRegion.height_ = tmpHeight;
                    }
                    // With the camera as the only content layer, it fills the output height at the
                    // camera's ratio and is centred horizontally. On 1280x720 with a 640x480
                    // camera it is 960 wide at left 160.
                    if (!EnableScreen && !EnableTerminal && !EnableGuestFramePull)
                    {
                        var cameraSize = CommonConfig.CameraResolution;

                        // A zero camera dimension leaves the method before the camera region is
                        // sent. The camera is handled last, so no other layer is skipped.
                        if (cameraSize.Width == 0 || cameraSize.Height == 0)
                            return;

                        var zoomWidth = OutputHeight * cameraSize.Width / cameraSize.Height;
                        left = (OutputWidth - zoomWidth) / 2;
                        top = 0;
                        width = zoomWidth;
                        height = OutputHeight;
                        var tmpWidth = (int)(width * _pushImageRate);
                        var tmpHeight = (int)(height * _pushImageRate);
                        var tmpLeft = (width - tmpWidth) / 2 + left * _pushImageRate;
                        var tmpTop = (height - tmpHeight) / 2 + top * _pushImageRate;
                        _cameraRegion.x_ = (int)(tmpLeft);
                        _cameraRegion.y_ = (int)(tmpTop);
                        _cameraRegion.width_ = tmpWidth;
                        _cameraRegion.height_ = tmpHeight;
                    }

                    var r = Environment.Is64BitProcess
                        ? NT.NTSmartPublisherSDK_x64.NT_PB_UpdateLayerRegion(PusherHandle, 0, CameraLayerIndex, ref _cameraRegion)
                        : NT.NTSmartPublisherSDK_x86.NT_PB_UpdateLayerRegion(PusherHandle, 0, CameraLayerIndex, ref _cameraRegion);

                    if (r != 0)
                        throw new InvalidOperationException("Update camera Layer Region Fail");
                }
            }
            catch (Exception ex)
            {
                PushLogger.WriteLineError($"Update Region Fail:{ex}");
            }
        }

        /// <summary>
        /// The target video bitrate in kbps is picked by pixel area, using the first tier whose
        /// bound is not smaller than the area. The frame rate is not used. 1280x720 (921,600
        /// pixels) gives 2000, and 1920x1080 (2,073,600 pixels) equals 2880*720 and gives 2400.
        /// </summary>
        private int CalcBitRate(int frameRate, int width, int height)
        {
            var kRate = 0;
            var area = width * height;
            if (area <= 320 * 300)
            {
                kRate = 200;
            }
            else if (area <= 384 * 300)
            {
                kRate = 220;
            }
            else if (area <= 640 * 480)
            {
                kRate = 350;
            }
            else if (area <= 800 * 600)
            {
                kRate = 400;
            }
            else if (area <= 1050 * 600)
            {
                kRate = 500;
            }
            else if (area <= 1280 * 720)
            {
                kRate = 2000;
            }
            else if (area <= 1366 * 768)
            {
                kRate = 2100;
            }
            else if (area <= 2400 * 600)
            {
                kRate = 2200;
            }
            else if (area <= 2400 * 700)
            {
                kRate = 2300;
            }
            else if (area <= 2880 * 720)
            {
                kRate = 2400;
            }
            else
            {
                kRate = 2400;
            }

            PushLogger.WriteLineInfo($"PushApp kbitRate:{kRate}");
            return kRate;
        }

        /// <summary>
        /// The same area tiers give the maximum bitrate in kbps. 1280x720 gives 3000, and 1920x1080
        /// or anything larger gives 3500.
        /// </summary>
        private int CalcMaxKBitRate(int frameRate, int width, int height)
        {
            var kRate = 0;
            var area = width * height;
            if (area <= 320 * 300)
            {
                kRate = 400;
            }
            else if (area <= 384 * 300)
            {
                kRate = 500;
            }
            else if (area <= 640 * 480)
            {
                kRate = 800;
            }
            else if (area <= 800 * 600)
            {
                kRate = 900;
            }
            else if (area <= 1050 * 600)
            {
                kRate = 1300;
            }
            else if (area <= 1280 * 720)
            {
                kRate = 3000;
            }
            else if (area <= 1366 * 768)
            {
                kRate = 3100;
            }
            else if (area <= 2400 * 600)
            {
                kRate = 3200;
            }
            else if (area <= 2400 * 700)
            {
                kRate = 3300;
            }
            else if (area <= 2880 * 720)
            {
                kRate = 3500;
            }
            else
            {
                kRate = 3500;
            }

            PushLogger.WriteLineInfo($"PushApp maxKbitRate:{kRate}");
            return kRate;
        }

        /// <summary>
        /// This tears down an open handle in order. It stops publishing if live, unregisters
        /// events, turns preview off, and closes the handle, then drops the handle and preview
        /// delegate so a later open starts clean. A zero handle does nothing, and any failing
        /// native call throws with the handle still set.
        /// </summary>
        private void Close()
        {
            if (PusherHandle != IntPtr.Zero)
            {
                if (IsPushing)
                {
                    var r = Environment.Is64BitProcess
                        ? NT.NTSmartPublisherSDK_x64.NT_PB_StopPublisher(PusherHandle)
                        : NT.NTSmartPublisherSDK_x86.NT_PB_StopPublisher(PusherHandle);
                    if (r != 0)
                        throw new InvalidOperationException("Stop pusher failed.");
                }

                var r1 = Environment.Is64BitProcess
                    ? NT.NTSmartPublisherSDK_x64.NT_PB_SetEventCallBack(PusherHandle, IntPtr.Zero, null)
                    : NT.NTSmartPublisherSDK_x86.NT_PB_SetEventCallBack(PusherHandle, IntPtr.Zero, null);
                if (r1 != 0)
                    throw new InvalidOperationException("Register event callback failed.");

                // IsPushing is cleared before EnablePreview is changed, because the preview path
                // calls CheckIsPushing and would otherwise throw. Preview is stopped while the
                // handle is still open.
                IsPushing = false;
                EnablePreview = false;
                _layerInited = false;
                r1 = Environment.Is64BitProcess
                    ? NT.NTSmartPublisherSDK_x64.NT_PB_Close(PusherHandle)
                    : NT.NTSmartPublisherSDK_x86.NT_PB_Close(PusherHandle);
                if (r1 != 0)
                    throw new InvalidOperationException("Close pusher failed.");
                PusherHandle = IntPtr.Zero;
                _previewCallback = null;
                PushLogger.WriteLineInfo("Close Pusher Finished");
            }
        }

        /// <summary>
        /// The native image is read from the pointer and height*stride bytes are copied from plane
        /// 0. For example, 720 rows with a stride of 5120 give 3,686,400 bytes. The event then
        /// raises with the shared buffer.
        /// </summary>
        private void PriviewCallback(IntPtr handle, IntPtr userData, IntPtr imageData)
        {
            var image = Marshal.PtrToStructure<NT.NT_PB_Image>(imageData);
            var length = image.height_ * image.stride_[0];
            if (_previewBuffer.Length != length)
                Array.Resize(ref _previewBuffer, length);
            Marshal.Copy(image.plane_[0], _previewBuffer, 0, length);
            PreviewImageReceived?.Invoke(this, new VideoFrameData(image.width_, image.height_, _previewBuffer));
        }

        /// <summary>
        /// Only the four known event ids raise StatusChanged, and param5 is passed along as the
        /// status text.
        /// </summary>
        private void EventCallback(IntPtr handle, IntPtr userData, uint eventId, long param1, long param2,
            ulong param3, ulong param4, string param5, string param6, IntPtr param7)
        {
            switch (eventId)
            {
                case ConnectingEventId:
                StatusChanged?.Invoke(this,
                    new LiveStatusData(LiveStatus.Connecting, param5));
                break;
                case ConnectionFailedEventId:
                StatusChanged?.Invoke(this,
                    new LiveStatusData(LiveStatus.ConnectionFailed, param5));
                break;
                case ConnectedEventId:
                StatusChanged?.Invoke(this,
                    new LiveStatusData(LiveStatus.Connected, param5));
                break;
                case DisconnectedEventId:
                StatusChanged?.Invoke(this,
                    new LiveStatusData(LiveStatus.Disconnected, param5));
                break;
            }
        }

        /// <summary>
        /// This rounds d up to a multiple of a, and works only when a is a power of two.
        /// ByteAlign(1281, 4) is (1284) &amp; ~3, which is 1284.
        /// </summary>
        private int ByteAlign(int d, int a)
        {
            return (d + (a - 1)) & ~(a - 1);
        }

        #endregion

        /// <summary>
        /// The finalizer releases the handle when Dispose was never called. Dispose suppresses it.
        /// </summary>
        ~SuperMixStreamPusher()
        {
            ReleaseResources();
        }

        /// <summary>
        /// Locking and the _disposed flag stop Dispose and the finalizer from both closing the
        /// handle. The flag is set only after Close returns.
        /// </summary>
        private void ReleaseResources()
        {
            lock (this)
            {
                if (!_disposed)
                {
                    Close();
                    _disposed = true;
                }
            }
        }

        #endregion

        #region PublicProperty

        /// <summary>
        /// Set once in the constructor and sent to the native side on every Start.
        /// </summary>
        public string PushUrl { get; }

        /// <summary>
        /// True from a successful Start until Stop or Close. It blocks Resolution, FrameRate and
        /// preview changes while set.
        /// </summary>
        public bool IsPushing { get; protected set; }

        /// <summary>
        /// Read only by Start, so set it before starting to turn on echo cancellation and VAD.
        /// </summary>
        public bool EchoCancellation { get; set; }

        public AudioMode AudioMode { get; private set; }

        /// <summary>
        /// Read only while opening the handle, in InitPusher.
        /// </summary>
        public bool IsAGC { get; set; }

        /// <summary>
        /// The setter only calls the native mute when the value changes.
        /// </summary>
        public bool IsMute
        {
            get => _isMute;
            set
            {
                if (_isMute != value)
                {
                    _isMute = value;
                    var isMute = _isMute ? 1 : 0;
                    SetMute(isMute);
                }
            }
        }

        /// <summary>
        /// The setter only acts on a change. Turning preview on registers the frame callback on
        /// first use, and both directions throw while pushing.
        /// </summary>
        public bool EnablePreview
        {
            get => _enablePreview;
            set
            {
                if (_enablePreview != value)
                {
                    _enablePreview = value;
                    SetEnablePreviewState(value);
                }
            }
        }

        /// <summary>
        /// Throws while pushing even when the value is unchanged. A change recomputes only the
        /// stored output and camera sizes, and does not rebuild any layer config or region.
        /// </summary>
        public ResolutionMode Resolution
        {
            get => _resolution;
            set
            {
                CheckIsPushing();
                if (_resolution != value)
                {
                    _resolution = value;
                    SetResolution(_resolution);
                }
            }
        }

        /// <summary>
        /// Throws while pushing. A change sends the capped frame rate to the native side.
        /// </summary>
        public FrameRateMode FrameRate
        {
            get => _frameRate;
            set
            {
                CheckIsPushing();
                if (_frameRate != value)
                {
                    _frameRate = value;
                    SetFrameRate(_frameRate);
                }
            }
        }

        /// <summary>
        /// A new value updates the guest ratio through SetGuestResolution, which also moves the
        /// camera to LowerLeft.
        /// </summary>
        public GuestInfo GuestInfo
        {
            get => _guestInfo;
            set
            {
                if (_guestInfo != value)
                {
                    _guestInfo = value;
                    SetGuestResolution(_guestInfo.GuestWith, _guestInfo.GuestHeight);
                }
            }
        }

        #endregion

        #region PublicMethod

        /// <summary>
        /// Every event carries the same reused buffer, so copy the data in the handler if it is
        /// needed later.
        /// </summary>
        public event EventHandler<VideoFrameData> PreviewImageReceived;

        public event EventHandler<LiveStatusData> StatusChanged;

        /// <summary>
        /// Bitrates are set from the output area, then the audio options, the encoder settings and
        /// the URL, and finally publishing starts. IsPushing is set only after NT_PB_StartPublisher
        /// succeeds, so a throw anywhere leaves it false.
        /// </summary>
        public void Start()
        {
            if (OutputFrameRate > 15)
            {
                OutputFrameRate = 15;
            }
            var kbitRate = CalcBitRate(OutputFrameRate, OutputWidth, OutputHeight);
            var maxKbitRate = CalcMaxKBitRate(OutputFrameRate, OutputWidth, OutputHeight);
            var r = Environment.Is64BitProcess
                ? NT.NTSmartPublisherSDK_x64.NT_PB_SetVideoBitRate(PusherHandle, kbitRate)
                : NT.NTSmartPublisherSDK_x86.NT_PB_SetVideoBitRate(PusherHandle, kbitRate);
            if (r != 0)
                throw new InvalidOperationException("Set bitrate failed.");
            r = Environment.Is64BitProcess
                ? NT.NTSmartPublisherSDK_x64.NT_PB_SetVideoMaxBitRate(PusherHandle, maxKbitRate)
                : NT.NTSmartPublisherSDK_x86.NT_PB_SetVideoMaxBitRate(PusherHandle, maxKbitRate);
            if (r != 0)
                throw new InvalidOperationException("Set max bitrate failed.");

            // Echo cancellation together with VAD is applied here only when EchoCancellation was
            // set before Start.
            if (EchoCancellation)
            {
                r = Environment.Is64BitProcess
                    ? NT.NTSmartPublisherSDK_x64.NT_PB_SetEchoCancellation(PusherHandle, 1, 0)
                    : NT.NTSmartPublisherSDK_x86.NT_PB_SetEchoCancellation(PusherHandle, 1, 0);
                if (r != 0)
                    throw new InvalidOperationException("Set echo cancellation failed.");
                r = Environment.Is64BitProcess
                    ? NT.NTSmartPublisherSDK_x64.NT_PB_SetVAD(PusherHandle, 1)
                    : NT.NTSmartPublisherSDK_x86.NT_PB_SetVAD(PusherHandle, 1);
                if (r != 0)
                    throw new InvalidOperationException("Set VAD failed.");
            }

            r = Environment.Is64BitProcess
                ? NT.NTSmartPublisherSDK_x64.NT_PB_SetEchoCancellation(PusherHandle, 1, 0)
                : NT.NTSmartPublisherSDK_x86.NT_PB_SetEchoCancellation(PusherHandle, 1, 0);
            if (r != 0)
                throw new InvalidOperationException("Set echo cancellation failed.");

            r = Environment.Is64BitProcess
                ? NT.NTSmartPublisherSDK_x64.NT_PB_SetVideoKeyFrameInterval(PusherHandle, 25)
                : NT.NTSmartPublisherSDK_x86.NT_PB_SetVideoKeyFrameInterval(PusherHandle, 25);
            if (r != 0)
                throw new InvalidOperationException("Set key frame interval failed.");

            r = Environment.Is64BitProcess
                ? NT.NTSmartPublisherSDK_x64.NT_PB_SetVideoEncoderProfile(PusherHandle, 1)
                : NT.NTSmartPublisherSDK_x86.NT_PB_SetVideoEncoderProfile(PusherHandle, 1);
            if (r != 0)
                throw new InvalidOperationException("Set Video Encoder Profile rate failed.");
            PushLogger.WriteLineInfo($"PushApp NT_PB_SetVideoEncoderProfile:{1}");

            r = Environment.Is64BitProcess
                ? NT.NTSmartPublisherSDK_x64.NT_PB_SetVideoEncoderSpeed(PusherHandle, 3)
                : NT.NTSmartPublisherSDK_x86.NT_PB_SetVideoEncoderSpeed(PusherHandle, 3);
            if (r != 0)
                throw new InvalidOperationException("Set video encoder speed rate failed.");
            PushLogger.WriteLineInfo($"PushApp NT_PB_SetVideoEncoderProfile:{3}");

            // The URL is sent on every Start, so a restarted handle gets it again.
            r = Environment.Is64BitProcess
                ? NT.NTSmartPublisherSDK_x64.NT_PB_SetURL(PusherHandle, PushUrl, IntPtr.Zero)
                : NT.NTSmartPublisherSDK_x86.NT_PB_SetURL(PusherHandle, PushUrl, IntPtr.Zero);
            if (r != 0)
                throw new InvalidOperationException("Set push url failed.");

            r = Environment.Is64BitProcess
                ? NT.NTSmartPublisherSDK_x64.NT_PB_StartPublisher(PusherHandle, IntPtr.Zero)
                : NT.NTSmartPublisherSDK_x86.NT_PB_StartPublisher(PusherHandle, IntPtr.Zero);
            if (r != 0)
                throw new InvalidOperationException("Start push failed.");

            PushLogger.WriteLineInfo("Start Pusher Finished");
            IsPushing = true;
        }

        /// <summary>
        /// This does nothing when not pushing, and clears IsPushing only after the native stop
        /// succeeds.
        /// </summary>
        public void Stop()
        {
            if (IsPushing)
            {
                var r = Environment.Is64BitProcess
                    ? NT.NTSmartPublisherSDK_x64.NT_PB_StopPublisher(PusherHandle)
                    : NT.NTSmartPublisherSDK_x86.NT_PB_StopPublisher(PusherHandle);
                if (r != 0)
                    throw new InvalidOperationException("Stop pusher failed.");
                IsPushing = false;
            }
        }

        /// <summary>
        /// This reopens the whole pusher with a different audio device or mode. A negative index,
        /// or the same index and mode, returns without touching the handle. Errors are logged and
        /// not rethrown, so the caller gets no failure signal.
        /// </summary>
        public void RestartPusher(int index, AudioMode mode)
        {
            try
            {
                PushLogger.WriteLineInfo($"Change Audio Device Id:{index}");
                if (index < 0)
                    return;
                if (index == _audioIndex && mode == AudioMode)
                {
                    PushLogger.WriteLineInfo($"Audio Device Is Same,Index:{index},Mode:{mode}");
                    return;
                }

                PushLogger.WriteLineInfo("Begin Restart Pusher");
                Stop();
                Close();
                InitPusher(index, mode);
                SetLayers();
                // Because the path equals the stored one, this only switches the background layer
                // on the new handle on or off. The next line posts the picture again.
                SetBackgroundImage(_backgroundImageFilePath);
                SetBackgroundPath(_backgroundImageFilePath);
                // The layers were re-added from configs whose enable_ follows the Enable
                // properties. This step re-sends the current rectangles for the enabled layers.
                UpdateRegion();
                // Close set the preview field to false, so this re-registers the callback and
                // restarts preview on the new handle.
                EnablePreview = true;
                Start();
                PushLogger.WriteLineInfo("End Restart Pusher");
            }
            catch (Exception ex)
            {
                PushLogger.WriteLineError($"Restart Pusher Error:{ex}");
            }
        }

        /// <summary>
        /// 设置推流背景图
        /// </summary>
        /// <param name="path">图片文件路径</param>
        /// <returns>总是返回true</returns>
        public bool SetBackgroundImage(string path)
        {
            // A missing file switches the background layer off without changing the stored path. A
            // new existing path is stored and posted, and an existing path equal to the stored one
            // only switches the layer on. A native failure throws; otherwise the result is true.
            bool hasImage = true;
            if (!File.Exists(path))
            {
                hasImage = false;
            }

            if (hasImage && !string.Equals(path, _backgroundImageFilePath))
            {
                _backgroundImageFilePath = path;
                SetBackgroundPath(path);
            }
            var r = Environment.Is64BitProcess
                ? NT.NTSmartPublisherSDK_x64.NT_PB_EnableLayer(PusherHandle, 0, BackgroundLayerIndex, hasImage ? 1 : 0)
                : NT.NTSmartPublisherSDK_x86.NT_PB_EnableLayer(PusherHandle, 0, BackgroundLayerIndex, hasImage ? 1 : 0);
            if (r != 0)
                throw new InvalidOperationException($"Enable Background Image failed.value:{hasImage}");
            _imageLayerConfig.base_.enable_ = hasImage ? 1 : 0;
            return true;
        }

        /// <summary>
        /// There is no range check. A rate of 0.5 halves every layer rectangle and centres it.
        /// </summary>
        public void SetPushImageRate(double rate)
        {
            _pushImageRate = rate;
            UpdateRegion();
        }

        /// <summary>
        /// The new corner applies right away through UpdateRegion. It also narrows the content
        /// layers when set to BottomLeft or BottomRight with the camera on.
        /// </summary>
        public void SetCameraRegion(CameraRegion region)
        {
            _cameraRegionSide = region;
            UpdateRegion();
        }

        /// <summary>
        /// The frame is dropped when it has no bytes, the terminal layer is off, or the layers are
        /// not registered. Its bytes are copied into the reusable unmanaged buffer and posted to
        /// the terminal layer. A native failure is logged on every frame, while exceptions are
        /// logged at most three times in a row.
        /// </summary>
        public void PostTerminalData(VideoFrameData data)
        {
            try
            {
                if (data.Data == null || !data.Data.Any() || !EnableTerminal || !_layerInited)
                    return;

                if (_terminalFrameInfo == null)
                {
                    _terminalFrameInfo = new PostFrameInfo(data.Data.Length);
                }
                else
                {
                    // A same-sized frame reuses the buffer. A different size reallocates it before
                    // the copy.
                    _terminalFrameInfo.Resize(data.Data.Length);
                }

                var img = _terminalFrameInfo.CopyData(data.Data, data.Width, data.Height);
                var r = Environment.Is64BitProcess
                    ? NT.NTSmartPublisherSDK_x64.NT_PB_PostLayerImage(PusherHandle, 0, TerminalLayerIndex, ref img, 0, IntPtr.Zero)
                    : NT.NTSmartPublisherSDK_x86.NT_PB_PostLayerImage(PusherHandle, 0, TerminalLayerIndex, ref img, 0, IntPtr.Zero);
                if (r != 0)
                    PushLogger.WriteLineError("Post terminal layer image failed.");
                _terminalErrorCount = 0;
            }
            catch (Exception ex)
            {
                if (_terminalErrorCount < 3)
                {
                    _terminalErrorCount++;
                    PushLogger.WriteLineError($"PostTerminalData Error:{ex}");
                }
            }
        }

        /// <summary>
        /// This follows the same flow as PostTerminalData for the guest layer, with its own
        /// reusable frame buffer.
        /// </summary>
        public void PostGuestData(VideoFrameData data)
        {
            try
            {
                if (data.Data == null || !data.Data.Any() || !_layerInited)
                    return;

                if (_guestFrameInfo == null)
                {
                    _guestFrameInfo = new PostFrameInfo(data.Data.Length);
                }
                else
                {
                    _guestFrameInfo.Resize(data.Data.Length);
                }

                var img = _guestFrameInfo.CopyData(data.Data, data.Width, data.Height);
                var r = Environment.Is64BitProcess
                    ? NT.NTSmartPublisherSDK_x64.NT_PB_PostLayerImage(PusherHandle, 0, GuestLayerIndex, ref img, 0, IntPtr.Zero)
                    : NT.NTSmartPublisherSDK_x86.NT_PB_PostLayerImage(PusherHandle, 0, GuestLayerIndex, ref img, 0, IntPtr.Zero);
                if (r != 0)
                    PushLogger.WriteLineError("Post terminal layer image failed.");
                _terminalErrorCount = 0;
            }
            catch (Exception ex)
            {
                if (_terminalErrorCount < 3)
                {
                    _terminalErrorCount++;
                    PushLogger.WriteLineError($"PostTerminalData Error:{ex}");
                }
            }
        }

        /// <summary>
        /// This follows the same flow for the camera layer, gated by EnableCamera, with its own
        /// buffer and error counter.
        /// </summary>
        public void PostCameraData(VideoFrameData data)
        {
            try
            {
                if (data.Data == null || !data.Data.Any() || !EnableCamera || !_layerInited)
                    return;

                if (_cameraFrameInfo == null)
                {
                    _cameraFrameInfo = new PostFrameInfo(data.Data.Length);
                }
                else
                {
                    _cameraFrameInfo.Resize(data.Data.Length);
                }

                var img = _cameraFrameInfo.CopyData(data.Data, data.Width, data.Height);
                var r = Environment.Is64BitProcess
                    ? NT.NTSmartPublisherSDK_x64.NT_PB_PostLayerImage(PusherHandle, 0, CameraLayerIndex, ref img, 0, IntPtr.Zero)
                    : NT.NTSmartPublisherSDK_x86.NT_PB_PostLayerImage(PusherHandle, 0, CameraLayerIndex, ref img, 0, IntPtr.Zero);
                if (r != 0)
                    PushLogger.WriteLineError("Post camera layer image failed.");
                _cameraErrorCount = 0;
            }
            catch (Exception ex)
            {
                if (_cameraErrorCount < 3)
                {
                    _cameraErrorCount++;
                    PushLogger.WriteLineError($"PostCameraData Error:{ex}");
                }
            }
        }

        /// <summary>
        /// Only the ratio of these values matters. UpdateRegion refits the terminal layer at once.
        /// </summary>
        public void SetRemoteResolution(int terminalWidth, int terminalHeight)
        {
            _remoteTerminalWidth = terminalWidth;
            _remoteTerminalHeight = terminalHeight;
            UpdateRegion();
        }

        /// <summary>
        /// Stores the guest ratio for UpdateRegion's fitting and sets the camera corner to
        /// LowerLeft before recomputing the layout.
        /// </summary>
        public void SetGuestResolution(int guestWidth, int guestHeight)
        {
            _guestWidth = guestWidth;
            _guestHeight = guestHeight;
            _cameraRegionSide = CameraRegion.LowerLeft;
            UpdateRegion();
        }

        /// <summary>
        /// This releases the native handle at once and removes the need for the finalizer.
        /// </summary>
        public void Dispose()
        {
            ReleaseResources();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// This registers the client keys and then initializes the SDK. An initialization failure
        /// is logged and thrown, but a key registration failure is only logged inside
        /// RegistSmartSDK.
        /// </summary>
        public static void Init()
        {
            RegistSmartSDK();
            var r = Environment.Is64BitProcess
               ? NT.NTSmartPublisherSDK_x64.NT_PB_Init(0, IntPtr.Zero)
               : NT.NTSmartPublisherSDK_x86.NT_PB_Init(0, IntPtr.Zero);
            if (r != 0)
            {
                PushLogger.WriteLineInfo("Initialize SDK failed.");
                throw new InvalidOperationException("Initialize SDK failed.");
            }
            else
            {
                PushLogger.WriteLineInfo("Initialize SDK Success.");
            }
        }

        /// <summary>
        /// Sets the client key for the publisher binding and then for the player binding. The first
        /// failure logs and returns without throwing, so Init carries on.
        /// </summary>
        private static void RegistSmartSDK()
        {
            var r = Environment.Is64BitProcess
                            ? NT.NTSmartPublisherSDK_x64.NT_PB_SetSDKClientKey(
                                "YOUR_SDK_CLIENT_ID",
                                "YOUR_SDK_CLIENT_KEY", 0, IntPtr.Zero)
                            : NT.NTSmartPublisherSDK_x86.NT_PB_SetSDKClientKey(
                                "YOUR_SDK_CLIENT_ID",
                                "YOUR_SDK_CLIENT_KEY", 0, IntPtr.Zero);
            if (r != 0)
            {
                PushLogger.WriteLineInfo("Regist Publisher failed.");
                return;
            }
            r = Environment.Is64BitProcess
                ? NT.NTSmartPlayerSDK_x64.NT_SP_SetSDKClientKey(
                    "YOUR_SDK_CLIENT_ID",
                    "YOUR_SDK_CLIENT_KEY", 0, IntPtr.Zero)
                : NT.NTSmartPlayerSDK_x86.NT_SP_SetSDKClientKey(
                    "YOUR_SDK_CLIENT_ID",
                    "YOUR_SDK_CLIENT_KEY", 0, IntPtr.Zero);
            if (r != 0)
            {
                PushLogger.WriteLineInfo("Regist Player failed.");
                return;
            }
        }

        /// <summary>
        /// This releases the SDK initialized by Init, logging and throwing on failure.
        /// </summary>
        public static void UnInit()
        {
            var r = Environment.Is64BitProcess
                            ? NT.NTSmartPublisherSDK_x64.NT_PB_UnInit()
                            : NT.NTSmartPublisherSDK_x86.NT_PB_UnInit();
            if (r != 0)
            {
                PushLogger.WriteLineInfo("Unit SDK failed.");
                throw new InvalidOperationException("Unit SDK failed.");
            }
            else
            {
                PushLogger.WriteLineInfo("Unit SDK Success.");
            }
        }

        /// <summary>
        /// This makes sure a SmartLogs folder exists under logPath and points the native log writer
        /// at it. If the folder already existed and held smart_sdk.log, that file is first copied
        /// to a name ending in its creation time as yyyyMMddHHmmss. If a copy with that name
        /// already exists, CopyTo throws, the catch logs it, and the native path is not set.
        /// </summary>
        public static void InitSetSmartPlayerLogPath(string logPath)
        {
            try
            {
                string path = Path.Combine(logPath, "SmartLogs");
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                else
                {
                    string fileName = Path.Combine(path, "smart_sdk.log");
                    if (File.Exists(fileName))
                    {
                        var info = new FileInfo(fileName);

                        string fileNameTime = info.CreationTime.ToString("yyyyMMddHHmmss");
                        info.CopyTo(Path.Combine(path, "smart_sdk_" + fileNameTime + ".log"));
                    }
                }

                if (!Environment.Is64BitProcess)
                {
                    NT.NTSmartLog_x86.NT_SL_SetPath(path);
                }
                else
                {
                    NT.NTSmartLog_x64.NT_SL_SetPath(path);
                }
            }
            catch (Exception ex)
            {
                PushLogger.WriteLineError($"Init set smart player sdk log path error:{ex}");
            }
        }
        #endregion

        #region private class

        /// <summary>
        /// This owns an unmanaged pixel buffer and one native image descriptor. CopyData fills the
        /// buffer and returns a descriptor pointing into it, Resize swaps both when the byte length
        /// changes, and Dispose frees both.
        /// </summary>
        private class PostFrameInfo : IDisposable
        {
            private IntPtr _frameData;
            private int _datalength;
            /// <summary>
            /// The descriptor is held in a one-element array because NT_PB_FreeImage takes that
            /// array by ref.
            /// </summary>
            private NT.NT_PB_Image[] _images = new NT.NT_PB_Image[] { };

            /// <summary>
            /// This allocates dataLength unmanaged bytes and a native image, and copies the image
            /// into a managed struct.
            /// </summary>
            public PostFrameInfo(int dataLength)
            {
                _datalength = dataLength;
                _frameData = Marshal.AllocHGlobal(_datalength);
                NT.NT_PB_Image img = (NT.NT_PB_Image)Marshal.PtrToStructure(Environment.Is64BitProcess ? NT.NTSmartPublisherSDK_x64.NT_PB_AllocateImage() : NT.NTSmartPublisherSDK_x86.NT_PB_AllocateImage(), typeof(NT.NT_PB_Image));
                _images = new NT.NT_PB_Image[] { img };
            }


            /// <summary>
            /// Equal lengths change nothing, so a steady stream of same-sized frames never
            /// reallocates. A change from 1280x720 ARGB (3,686,400 bytes) to 1920x1080 (8,294,400
            /// bytes) frees the old image and buffer and allocates new ones.
            /// </summary>
            public void Resize(int dataLength)
            {
                if (_datalength != dataLength)
                {
                    var r1 = Environment.Is64BitProcess
                                ? NT.NTSmartPublisherSDK_x64.NT_PB_FreeImage(ref _images)
                                : NT.NTSmartPublisherSDK_x86.NT_PB_FreeImage(ref _images);
                    if (r1 != 0)
                        throw new InvalidOperationException("Free Image failed.");

                    Marshal.FreeHGlobal(_frameData);
                    _datalength = dataLength;
                    _frameData = Marshal.AllocHGlobal(_datalength);

                    NT.NT_PB_Image img = (NT.NT_PB_Image)Marshal.PtrToStructure(Environment.Is64BitProcess ? NT.NTSmartPublisherSDK_x64.NT_PB_AllocateImage() : NT.NTSmartPublisherSDK_x86.NT_PB_AllocateImage(), typeof(NT.NT_PB_Image));
                    _images = new NT.NT_PB_Image[] { img };
                }
            }

            /// <summary>
            /// This copies exactly the buffer's length from data and describes it as one ARGB
            /// plane. A 1280x720 frame gets a stride of 5120 and a plane size of 3,686,400.
            /// cb_size_ is set last from the struct's marshalled size.
            /// </summary>
            public NT.NT_PB_Image CopyData(byte[] data, int width, int height)
            {
                Marshal.Copy(data, 0, _frameData, _datalength);

                var image = _images[0];
                image.cb_size_ = 0;
                image.format_ = ArgbImageFormat;
                image.width_ = width;
                image.height_ = height;
                image.timestamp_ = 0;
                image.plane_[0] = _frameData;
                image.stride_[0] = width * 4;
                image.plane_size_[0] = width * height * 4;
                image.cb_size_ = (uint)Marshal.SizeOf(image);
                return image;
            }

            /// <summary>
            /// Frees the native image through the SDK and then the pixel buffer. A failed free
            /// throws before the buffer is released.
            /// </summary>
            public void Dispose()
            {

                var r1 = Environment.Is64BitProcess
                            ? NT.NTSmartPublisherSDK_x64.NT_PB_FreeImage(ref _images)
                            : NT.NTSmartPublisherSDK_x86.NT_PB_FreeImage(ref _images);
                if (r1 != 0)
                    throw new InvalidOperationException("Free Image failed.");
                _images = null;
                Marshal.FreeHGlobal(_frameData);
                _frameData = IntPtr.Zero;
            }
        }
        #endregion
    }
}

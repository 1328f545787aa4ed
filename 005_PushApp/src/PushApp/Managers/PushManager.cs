/*
 * Owns one SuperMixStreamPusher and switches its camera, terminal and screen sources, starting and
 * stopping DataProviderManager inputs tagged "Camera" and "Terminal" as sources change. Frames
 * from those inputs, and from the guest player, come back through events subscribed in the
 * constructor and are posted into the pusher. The preview images the pusher produces are raised as
 * DataReceived and sent to the "Mix" pipe. Init must run before the Enable properties, Change
 * methods or guest calls, since most of them use _pusher without a null check. Source choices are
 * written to CommonConfig.PushConfig, which is also where Init reads them.
 */
using System;
using System.Drawing;
using Accord.Video.DirectShow;
using PushApp.Helpers;
using miviVel.Windows.Player;
using Alsaren.miviVel.Push.Configuration;

namespace PushApp.Managers
{
    /// <summary>
    /// Video push manager
    /// </summary>
    public class PushManager : IDisposable
    {
        /// <summary>
        /// Null until Init and again after UnInit; the frame handlers use ?. so frames arriving
        /// then are dropped.
        /// </summary>
        private SuperMixStreamPusher _pusher;
        /// <summary>
        /// The remote terminal currently played, or null when a local capture device is the
        /// terminal source; ChangeTerminalInfo sets it and ChangeTerminalDeviceId clears it.
        /// </summary>
        private TerminalInfo _info;

        private static PushManager _instance;

        public static PushManager Instance => _instance ?? (_instance = new PushManager());

        public event EventHandler<VideoFrameData> DataReceived;

        /// <summary>
        /// Set by StartPusher, StopPusher and UnInit.
        /// </summary>
        public bool IsPushing { get; set; }


        public bool EnableCamera
        {
            get => _pusher.EnableCamera;
            // When a value is accepted, the pusher flag changes first and then the "Camera"
            // capture is started with SelectedCameraResolution, which must already be set, or
            // stopped.
            set
            {
                //如果旧状态和新状态相等,则没有改变
                //如果设备ID为空,则设备被拔出时又传入了'打开'状态。这是不合法的状态，必须忽略
                if (_pusher.EnableCamera != value && !string.IsNullOrWhiteSpace(CommonConfig.PushConfig.CameraDeviceId))
                {
                    _pusher.EnableCamera = value;
                    if (value)
                    {
                        DataProviderManager.Instance.StartCamera(CommonConfig.PushConfig.CameraDeviceId, SelectedCameraResolution, "Camera");
                    }
                    else
                    {
                        DataProviderManager.Instance.StopCamera(CommonConfig.PushConfig.CameraDeviceId, "Camera");
                    }
                }
            }
        }

        public bool EnableTerminal
        {
            get => _pusher.EnableTerminal;
            // Only a change of value does anything; IsLocalTerminal picks the branch, and a local
            // terminal with no device id ignores the value entirely.
            set
            {
                if (_pusher.EnableTerminal != value)
                {
                    if (CommonConfig.PushConfig.IsLocalTerminal && !string.IsNullOrWhiteSpace(CommonConfig.PushConfig.TerminalDeviceId))
                    {
                        PushLogger.WriteLineInfo($"Enable Local Terminal:{value}");
                        _pusher.EnableTerminal = value;
                        if (value)
                        {
                            DataProviderManager.Instance.StartCamera(CommonConfig.PushConfig.TerminalDeviceId, SelectedTerminalResolution, "Terminal");
                            // The pusher is told the capture size, e.g. a 1920x1080 selection
                            // gives SetRemoteResolution(1920, 1080).
                            _pusher.SetRemoteResolution(SelectedTerminalResolution.FrameSize.Width, SelectedTerminalResolution.FrameSize.Height);
                        }
                        else if (!value)
                        {
                            DataProviderManager.Instance.StopCamera(CommonConfig.PushConfig.TerminalDeviceId, "Terminal");
                        }
                    }
                    if (!CommonConfig.PushConfig.IsLocalTerminal)
                    {
                        PushLogger.WriteLineInfo($"Enable Remote Terminal:{value}");
                        _pusher.EnableTerminal = value;
                        if (value)
                        {
                            // The remote branch relies on _info set by ChangeTerminalInfo; the
                            // width and height given to the pusher come from the info itself.
                            DataProviderManager.Instance.StartPlayer(_info, "Terminal");
                            _pusher.SetRemoteResolution(_info.TerminalWidth, _info.TerminalHeight);
                        }
                        else
                        {
                            DataProviderManager.Instance.StopPlayer(_info.TerminalId, "Terminal");
                        }
                    }
                }
            }
        }

        public bool EnableScreen
        {
            get => _pusher.EnableScreen;
            set
            {
                // Only the pusher flag changes; no capture or player is started for the screen
                // here.
                if (_pusher.EnableScreen != value)
                {
                    _pusher.EnableScreen = value;
                }
            }
        }

        public VideoCapabilities SelectedCameraResolution { get; set; }
        public VideoCapabilities SelectedTerminalResolution { get; set; }

        /// <summary>
        /// init default
        /// </summary>
        private PushManager()
        {
            // The frame events are subscribed when Instance is first used, which can be before
            // Init, so the handlers guard _pusher with ?.
            DataProviderManager.Instance.TerminalFrameReceived += OnTermianlFrameReceived;
            DataProviderManager.Instance.CameraFrameReceived += OnCameraFrameReceived;
            DataProviderManager.Instance.GuestFrameReceived += OnGuestFramReceived;
        }

        private void OnGuestFramReceived(object sender, VideoFrameData e)
        {
            _pusher?.PostGuestData(e);
            // Guest frames also signal the TerminalStatus pipe, as terminal frames do.
            PipeServerManager.Instance.NotifyTerminalActived();
        }

        public void Init()
        {
            PushLogger.WriteLineInfo("Init Pusher Begin");

            var pushConfig = CommonConfig.PushConfig;
            // URL, audio device, region, image rate, background and audio mode are read from
            // PushConfig once; later changes go through the Change methods. Output is fixed at
            // 960x540 and 25 fps, and preview is enabled so OnPreviewImageReceived gets images.
            _pusher = new SuperMixStreamPusher(pushConfig.Url,
                                               pushConfig.AudioDeviceIndex,
                                               pushConfig.Region,
                                               pushConfig.ImageRate,
                                               pushConfig.BackgroundPath,
                                               pushConfig.Mode)
            {
                Resolution = ResolutionMode._960X540,
                FrameRate = FrameRateMode._25FPS
            };
            _pusher.PreviewImageReceived += OnPreviewImageReceived;
            _pusher.EnablePreview = true;

            PushLogger.WriteLineInfo("Init Pusher End");
        }

        public void StartPullGuestUrl(GuestInfo guestInfo)
        {
            // The current screen and terminal flags are saved before both are turned off, so
            // StopPullGuestUrl can restore them; a second call before the stop would save the
            // already-off values.
            _enableScreenBeforePullGuest = EnableScreen;
            _enableTerminalBeforePullGuest = EnableTerminal;
            EnableScreen = false;
            EnableTerminal = false;
            _pusher.GuestInfo = guestInfo;
            _pusher.EnableGuestFramePull = true;
            // Guest frames arrive through OnGuestFramReceived once the guest player runs.
            DataProviderManager.Instance.StartGuestPlayer(guestInfo);
        }
        public void StopPullGuestUrl()
        {
            // Restoring goes through the property setters, so a terminal re-enabled here starts
            // its capture or player again.
            EnableScreen = _enableScreenBeforePullGuest;
            EnableTerminal = _enableTerminalBeforePullGuest;
            _pusher.EnableGuestFramePull = false;
            DataProviderManager.Instance.StopGuestPlayer("GuestPullUrl");

        }

        private bool _enableScreenBeforePullGuest;
        private bool _enableTerminalBeforePullGuest;


        public void ChangeBackground(string path)
        {
            // A no-op before Init.
            _pusher?.SetBackgroundImage(path);
        }


        public void StartPusher()
        {
            // Does nothing before Init; IsPushing is set only after Start returns.
            if (_pusher != null)
            {
                _pusher.Start();
                IsPushing = true;
            }
        }

        public void StopPusher()
        {
            if (_pusher != null)
            {
                _pusher.Stop();
                IsPushing = false;
            }
        }
        public void ChangeRegion(CameraRegion region)
        {
            // The choice is written to PushConfig as well as the pusher, so a later Init picks it
            // up; ChangeImageRate follows the same rule.
            CommonConfig.PushConfig.Region = region;
            _pusher.SetCameraRegion(region);
        }

        public void ChangeImageRate(double rate)
        {
            CommonConfig.PushConfig.ImageRate = rate;
            _pusher.SetPushImageRate(rate);
        }

        /// <summary>
        /// 切换正在使用的数据类型，可以是摄像头中的终端
        /// </summary>
        /// <param name="deviceId"></param>
        public void ChangeTerminalDeviceId(string deviceId)
        {
            // Selecting a local device first stops any remote player and forgets _info, so local
            // and remote sources are not run together through this path.
            if (_info != null)
            {
                DataProviderManager.Instance.StopPlayer(_info.TerminalId, "Terminal");
                _info = null;
            }

            // An unchanged or empty id leaves the current capture as is; otherwise the old capture
            // is stopped, the id stored, and the new one started with SelectedTerminalResolution,
            // which the caller must have set.
            if (CommonConfig.PushConfig.TerminalDeviceId != deviceId && !string.IsNullOrEmpty(deviceId))
            {
                DataProviderManager.Instance.StopCamera(CommonConfig.PushConfig.TerminalDeviceId, "Terminal");

                CommonConfig.PushConfig.TerminalDeviceId = deviceId;
                DataProviderManager.Instance.StartCamera(deviceId, SelectedTerminalResolution, "Terminal");
                _pusher.SetRemoteResolution(SelectedTerminalResolution.FrameSize.Width, SelectedTerminalResolution.FrameSize.Height);
            }

        }
        /// <summary>
        /// 切换正在使用的数据类型，可以是直播终端
        /// </summary>
        /// <param name="info"></param>
        public void ChangeTerminalInfo(TerminalInfo info)
        {
            // The reverse of ChangeTerminalDeviceId: a local capture is stopped and its id cleared
            // before switching to a player.
            if (!string.IsNullOrEmpty(CommonConfig.PushConfig.TerminalDeviceId))
            {
                DataProviderManager.Instance.StopCamera(CommonConfig.PushConfig.TerminalDeviceId, "Terminal");
                CommonConfig.PushConfig.TerminalDeviceId = string.Empty;
            }

            // Nothing is restarted when the current info is passed again.
            if (_info != info)
            {
                if (!string.IsNullOrWhiteSpace(_info?.TerminalId))
                {
                    DataProviderManager.Instance.StopPlayer(_info.TerminalId, "Terminal");
                }
                _info = info;
                CommonConfig.TerminalResolution = new System.Drawing.Size(info.TerminalWidth, info.TerminalHeight);
                DataProviderManager.Instance.StartPlayer(info, "Terminal");
                // CommonConfig gets the size from the info, but the pusher gets the resolution the
                // player reports after StartPlayer.
                var size = DataProviderManager.Instance.GetPlayerResolution(info.TerminalId);
                _pusher.SetRemoteResolution(size.Width, size.Height);
            }
        }

        public void ChangeCameraDeviceId(string deviceId)
        {
            // A new id stops the old "Camera" capture and starts the new one with
            // SelectedCameraResolution, whether or not EnableCamera is on.
            if (CommonConfig.PushConfig.CameraDeviceId != deviceId)
            {
                DataProviderManager.Instance.StopCamera(CommonConfig.PushConfig.CameraDeviceId, "Camera");

                CommonConfig.PushConfig.CameraDeviceId = deviceId;
                DataProviderManager.Instance.StartCamera(deviceId, SelectedCameraResolution, "Camera");
            }
        }

        public void ChangeAudioIndex(int index, AudioMode mode)
        {
            // A no-op before Init.
            _pusher?.RestartPusher(index, mode);
        }

        private void UnInit()
        {
            if (_pusher != null)
            {
                // The preview handler is removed before Dispose so no callback reaches the pusher
                // being disposed, then the field is nulled so the ?. guards take effect.
                _pusher.PreviewImageReceived -= OnPreviewImageReceived;
                _pusher.Dispose();
                _pusher = null;
                IsPushing = false;
            }
        }

        private void OnCameraFrameReceived(object sender, VideoFrameData e)
        {
            // Camera frames feed both the pusher and the "Camera" pipe, so the peer sees the raw
            // camera image alongside the mix.
            _pusher?.PostCameraData(e);
            PipeServerManager.Instance.SendFrameData("Camera", e.Data);
        }


        private void OnTermianlFrameReceived(object sender, VideoFrameData e)
        {
            // Terminal frames go only to the pusher; the peer gets a one-byte activity signal
            // instead of the image.
            _pusher?.PostTerminalData(e);
            PipeServerManager.Instance.NotifyTerminalActived();
        }

        /// <summary>
        /// Push mixed all video data to server
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPreviewImageReceived(object sender, VideoFrameData e)
        {
            // DataReceived subscribers run before the frame goes to the "Mix" pipe.
            DataReceived?.Invoke(this, e);
            PipeServerManager.Instance.SendFrameData("Mix", e.Data);
        }

        public void Dispose()
        {
            // The handlers are removed before UnInit disposes the pusher.
            DataProviderManager.Instance.TerminalFrameReceived -= OnTermianlFrameReceived;
            DataProviderManager.Instance.CameraFrameReceived -= OnCameraFrameReceived;

            UnInit();
        }
    }
}

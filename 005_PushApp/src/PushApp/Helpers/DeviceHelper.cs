/*
 * Enumerates audio inputs through the NT publisher SDK and video inputs through DirectShow, and
 * selects a device by index or by moniker substring. Every selection call re-enumerates first, so
 * it sees devices plugged in since the last call. Video selection also fixes the capture
 * capability on the returned device. The single instance is created on first access of Instance
 * and keeps the last enumeration in its lists.
 */
namespace PushApp.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Accord.Video.DirectShow;
    using NT;

    public class DeviceHelper
    {
        #region Fields
        private List<VideoCaptureDevice> _cameraList;
        private List<string> _audioDeviceNames;

        private static DeviceHelper _instance;
        #endregion

        #region Properites

        /// <summary>
        /// Created lazily on first access. The constructor is private, so this is the only way to
        /// get an instance.
        /// </summary>
        public static DeviceHelper Instance => _instance ?? (_instance = new DeviceHelper());

        #endregion

        #region Constructors
        private DeviceHelper()
        {
            _cameraList = new List<VideoCaptureDevice>();
            _audioDeviceNames = new List<string>();
        }
        #endregion

        #region Methods

        #region Init

        public void InitAudioDevices()
        {
            PushLogger.WriteLineInfo("Begin init audio devices.....");

            // A fresh list replaces the old one, so if a name lookup throws partway, the list
            // holds only the names read before the failure.
            _audioDeviceNames = new List<string>();

            int num = 0;
            // The SDK has separate 32-bit and 64-bit entry points, and the one matching the
            // process bitness is called. A result of 0 means success.
            uint result = Environment.Is64BitProcess ? NTSmartPublisherSDK_x64.NT_PB_GetAuidoInputDeviceNumber(ref num) : NTSmartPublisherSDK_x86.NT_PB_GetAuidoInputDeviceNumber(ref num);
            if (result == 0u)
            {
                // With zero devices the list stays empty and no error is raised.
                if (num > 0)
                {
                    for (int i = 0; i < num; i++)
                    {
                        byte[] nameBuffer = new byte[512];
                        string deviceName = string.Empty;
                        result = Environment.Is64BitProcess ? NTSmartPublisherSDK_x64.NT_PB_GetAuidoInputDeviceName((uint)i, nameBuffer, 512u) : NTSmartPublisherSDK_x86.NT_PB_GetAuidoInputDeviceName((uint)i, nameBuffer, 512u);
                        if (result == 0u)
                        {
                            // Names are read as UTF-8 from a 512-byte buffer. All NUL characters
                            // are removed, which drops the unused tail of the buffer.
                            deviceName = Encoding.UTF8.GetString(nameBuffer).Replace("\0", string.Empty);
                        }
                        else
                        {
                            throw new InvalidOperationException("Get audio device info failed.");
                        }

                        _audioDeviceNames.Add(deviceName);
                    }
                }

                PushLogger.WriteLineInfo("Init Audio Devices");
            }
            else
            {
                PushLogger.WriteLineInfo("Get audio device num failed.");
                throw new InvalidOperationException("Get audio device num failed.");
            }

            PushLogger.WriteLineInfo("End init audio devices.....");
        }

        public void InitVideoDevices()
        {
            try
            {
                // The list is rebuilt on each call, so a device that was unplugged is no longer
                // matched.
                _cameraList.Clear();
                // Each DirectShow video input filter becomes a new VideoCaptureDevice. An
                // enumeration error is logged and leaves the list empty or partial.
                var videoDevices = new FilterInfoCollection(FilterCategory.VideoInputDevice).ToList();

                foreach (FilterInfo info in videoDevices)
                {
                    VideoCaptureDevice videoSource = new VideoCaptureDevice(info.MonikerString);
                    _cameraList.Add(videoSource);
                }

                PushLogger.WriteLineInfo("Init Video Devices");
            }
            catch (Exception ex)
            {
                PushLogger.WriteLineError($"Refresh Video Devices Error:{ex}");
            }

        }
        #endregion

        public bool SetSelectedAudioDevice(int index)
        {
            InitAudioDevices();

            // Valid indices run from 0 to Count - 1, so with three devices 3 fails and 2 succeeds.
            // The device is only checked and logged here, not stored.
            if (index >= 0 && !(index >= _audioDeviceNames.Count()))
            {
                string audioName = _audioDeviceNames[index];

                PushLogger.WriteLineInfo("Set Audio Device:" + audioName);

                return true;
            }

            PushLogger.WriteLineInfo("Set Audio Device Fail!");

            return false;
        }


        /// <summary>
        /// 计算机上行视频或者COM1采集
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public VideoCaptureDevice SetSelectedCamera(string id)
        {
            if (string.IsNullOrWhiteSpace(id))
            {
                PushLogger.WriteLineWarn("Camera Id is Empty");
                return null;
            }

            // The list is rebuilt here, so a VideoCaptureDevice returned by an earlier
            // SetSelectedCamera or SetSelectedTerminal call is no longer one of its items.
            InitVideoDevices();
            // String.Contains is ordinal and case-sensitive, and the first match in enumeration
            // order wins. An id that is part of several monikers therefore picks the first of
            // them.
            var camera = _cameraList.FirstOrDefault(c => c.Source.Contains(id));

            if (camera != null)
            {
                // Picks the largest capability within 1280x720 by pixel count. If none fits,
                // the smallest capability is taken, so callers always get a frame size.
                var resolution = camera.VideoCapabilities.Where(c => c.FrameSize.Width <= 1280 && c.FrameSize.Height <= 720).OrderByDescending(c => c.FrameSize.Width * c.FrameSize.Height).FirstOrDefault()
                    ?? camera.VideoCapabilities.OrderBy(c => c.FrameSize.Width * c.FrameSize.Height).FirstOrDefault();

                // With 1920x1080, 1280x720 and 640x480 offered, the filter keeps 1280x720 and
                // 640x480 and picks 1280x720. With only 1920x1080 and 3840x2160 offered, 1920x1080
                // is picked. With no capabilities at all, null is set and logged as an empty size.
                camera.VideoResolution = resolution;
                PushLogger.WriteLineInfo($"Set Camera :{id},Resolution:{resolution?.FrameSize}");
                return camera;
            }

            PushLogger.WriteLineError("Can not find camera device id :" + id);

            return null;
        }

        /// <summary>
        /// 端末上行视频、COM2采集
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public VideoCaptureDevice SetSelectedTerminal(string id)
        {
            if (string.IsNullOrWhiteSpace(id))
            {
                PushLogger.WriteLineWarn("Terminal Id is Empty");
                return null;
            }

            // Uses the same enumeration, matching and capability rule as SetSelectedCamera, and
            // searches the same shared list.
            InitVideoDevices();
            var terminal = _cameraList.FirstOrDefault(c => c.Source.Contains(id));

            if (terminal != null)
            {
                var resolution = terminal.VideoCapabilities.Where(c => c.FrameSize.Width <= 1280 && c.FrameSize.Height <= 720).OrderByDescending(c => c.FrameSize.Width * c.FrameSize.Height).FirstOrDefault()
                    ?? terminal.VideoCapabilities.OrderBy(c => c.FrameSize.Width * c.FrameSize.Height).FirstOrDefault();

                terminal.VideoResolution = resolution;
                PushLogger.WriteLineInfo($"Set Terminal :{id},Resolution:{resolution?.FrameSize}");
                return terminal;
            }

            PushLogger.WriteLineError("Can not find terminal device id :" + id);

            return null;
        }

        #endregion

    }
}

/*
 * Wraps a native pull-stream player that receives either a terminal stream or a guest stream,
 * copies each decoded frame into one reusable buffer of 4 bytes per pixel, and raises events
 * carrying that frame and the playback status. Callers build it from TerminalInfo or GuestInfo,
 * call InitPlayer to initialise the SDK, open a handle and register the size and frame callbacks,
 * and then call Play to apply the buffer and URL, start playback and register the event callback.
 * Stop unregisters the event callback and then stops pulling and playing. Dispose or the finalizer
 * stops and closes the handle at most once. The frame buffer, its VideoFrameData and the
 * CustomFrameData handed to VideoFrameReceived are shared by the constructors, the size callback
 * and the frame callback, and the size callback can replace all three.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using Alsaren.miviVel.Push.Configuration;
using PushApp;
using PushApp.Helpers;


namespace miviVel.Windows.Player
{
    /// <summary>
    /// Every native call picks the x64 or x86 entry point from Environment.Is64BitProcess, and any
    /// nonzero return code is turned into an InvalidOperationException.
    /// </summary>
    public class SmartPlayer : IDataProvider
    {
        /// <summary>
        /// Time in milliseconds after a buffering start during which buffering-percent events are
        /// ignored.
        /// </summary>
        private const int _bufferingTimeout = 2000;
        /// <summary>
        /// Set once BufferStart has been raised for the current buffering episode, so that it is
        /// raised only once per episode.
        /// </summary>
        private bool _bufferingStarted = false;
        private int _bufferingStartTick;
        private VideoFrameData _videoFrameData;
        private CustomFrameData _frameData;
        private IntPtr _playerHandle = IntPtr.Zero;
        /// <summary>
        /// The three callback delegates are kept in fields so they stay reachable for as long as
        /// the native side may call them.
        /// </summary>
        private NT.SP_SDKVideoFrameCallBack _videoDataCallback;
        private NT.SP_SDKVideoSizeCallBack _videoSizeCallback;
        private NT.SP_SDKEventCallBack _eventCallback;
        /// <summary>
        /// Holds pixels at 4 bytes per pixel; it is empty until a constructor or VideoSizeCallback
        /// sizes it.
        /// </summary>
        private byte[] _frameBuffer = new byte[0];
        private TerminalInfo _info;
        /// <summary>
        /// A player built from GuestInfo has no TerminalInfo, so a null _info marks it as a guest
        /// player.
        /// </summary>
        private bool IsPullGuest { get => _info == null; }

        private GuestInfo _guestInfo;

        private bool _disposed = false;
        private int _buffer = 0;

        public bool IsPlaying { get; private set; } = false;

        private bool _isMute = false;

        public event EventHandler<CustomFrameData> VideoFrameReceived;
        public event EventHandler<LiveStatusData> StatusChanged;
        /// <summary>
        /// Starts ten seconds in the past so the one-minute throttle on download-speed logging does
        /// not hold back the first report.
        /// </summary>
        private DateTime _lastTime = DateTime.Now.AddSeconds(-10);

        /// <summary>
        /// The URL that Play passes to the player: for a guest it is set in the constructor, and
        /// for a terminal it is set in InitPlayer.
        /// </summary>
        string _currentUrl;

        public GuestInfo GuestInfo { get => _guestInfo; }
        public TerminalInfo Info { get => _info; }

        public bool IsMute
        {
            get => _isMute;
            set
            {
                // The native mute call is made only when the value actually changes, and it uses
                // the handle, so it needs InitPlayer to have run first.
                if (_isMute != value)
                {
                    _isMute = value;
                    uint ret = Environment.Is64BitProcess ? NT.NTSmartPlayerSDK_x64.NT_SP_SetMute(_playerHandle, _isMute ? 1 : 0) : NT.NTSmartPlayerSDK_x86.NT_SP_SetMute(_playerHandle, _isMute ? 1 : 0);
                    if (ret != 0)
                    {
                        throw new InvalidOperationException("Set mute failed.");
                    }
                }
            }
        }

        /// <summary>
        /// This value is stored here and only sent to the player by Play; InitPlayer sets it to
        /// 800.
        /// </summary>
        public int Buffer
        {
            get => _buffer;
            set
            {
                if (_buffer != value)
                {
                    _buffer = value;
                }
            }
        }

        public IList<string> ProviderTypes { get; }

        public string Key { get; }

        /// <summary>
        /// 使用终端流初始化SmartPlayer
        /// </summary>
        public SmartPlayer(TerminalInfo info)
        {
            // For a terminal stream the buffer is sized here only when merge-channel dimensions
            // are known. Otherwise it stays empty until VideoSizeCallback reports the real frame
            // size.
            _info = info;
            ProviderTypes = new List<string>();
            Key = info.TerminalId;
            PushLogger.WriteLineInfo($"Push APP creating player with terminal info {info}");

            if (info.IsMergeChannel && info.TerminalWidth != 0 && info.TerminalHeight != 0)
            {
                // For example, a 1920x1080 terminal gets 1920*1080*4 = 8,294,400 bytes.
                _frameBuffer = new byte[info.TerminalWidth * info.TerminalHeight * 4];
                _videoFrameData = new VideoFrameData(info.TerminalWidth, info.TerminalHeight, _frameBuffer);
                _frameData = new CustomFrameData(ProviderTypes, _videoFrameData);

            }
        }

        /// <summary>
        /// 使用访客1/2流初始化SmartPlayer
        /// </summary>
        public SmartPlayer(GuestInfo guestInfo, string guestPlayerKey)
        {
            _guestInfo = guestInfo;
            ProviderTypes = new List<string>();
            Key = guestPlayerKey;
            _currentUrl = guestInfo.GuestUrl;

            // A guest buffer is always sized up front from the guest dimensions. VideoSizeCallback
            // does not resize it, because _info is null for guests.
            _frameBuffer = new byte[guestInfo.GuestWith * guestInfo.GuestHeight * 4];
            _videoFrameData = new VideoFrameData(guestInfo.GuestWith, guestInfo.GuestHeight, _frameBuffer);
            _frameData = new CustomFrameData(ProviderTypes, _videoFrameData);

        }

        /// <summary>
        /// 释放资源
        /// </summary>
        ~SmartPlayer()
        {
            ReleaseResources();
        }

        /// <summary>
        /// Must run before Play: it creates the handle that every later call uses. Each step throws
        /// on failure, so a partly failed run can leave the SDK initialised or a handle open.
        /// </summary>
        public void InitPlayer()
        {
            // Play later applies this value through the set-buffer call.
            Buffer = 800; //设置buffer

            // A guest player's URL was already set by its constructor.
            if (!IsPullGuest)
            {
                _currentUrl = _info.Url;
            }
            //初始化SDK
            var ret = Environment.Is64BitProcess ? NT.NTSmartPlayerSDK_x64.NT_SP_Init(0, IntPtr.Zero) : NT.NTSmartPlayerSDK_x86.NT_SP_Init(0, IntPtr.Zero);
            if (ret != 0)
            {
                throw new InvalidOperationException("Initialize SDK failed.");
            }
            //开启播放器
            ret = Environment.Is64BitProcess ? NT.NTSmartPlayerSDK_x64.NT_SP_Open(out _playerHandle, IntPtr.Zero, 0, IntPtr.Zero) : NT.NTSmartPlayerSDK_x86.NT_SP_Open(out _playerHandle, IntPtr.Zero, 0, IntPtr.Zero);

            if (ret != 0)
            {
                throw new InvalidOperationException("Open player failed.");
            }
            //开启快速启动模式后，播放器会加快启动时间，但可能影响最终的流畅度。
            ret = Environment.Is64BitProcess ? NT.NTSmartPlayerSDK_x64.NT_SP_SetFastStartup(_playerHandle, 1) : NT.NTSmartPlayerSDK_x86.NT_SP_SetFastStartup(_playerHandle, 1);

            if (ret != 0)
            {
                throw new InvalidOperationException("Set fast startup failed.");
            }

            //设置超低延时模式
            ret = Environment.Is64BitProcess ? NT.NTSmartPlayerSDK_x64.NT_SP_SetLowLatencyMode(_playerHandle, 1) : NT.NTSmartPlayerSDK_x86.NT_SP_SetLowLatencyMode(_playerHandle, 1);

            if (ret != 0)
            {
                throw new InvalidOperationException("Set low latency failed.");
            }

            //设置播放器实时回报网络下载速度
            ret = Environment.Is64BitProcess ? NT.NTSmartPlayerSDK_x64.NT_SP_SetReportDownloadSpeed(_playerHandle, 1, 1) : NT.NTSmartPlayerSDK_x86.NT_SP_SetReportDownloadSpeed(_playerHandle, 1, 1);

            if (ret != 0)
            {
                throw new InvalidOperationException("Set report download speed failed.");
            }
            //设置视频采集数据回调
            _videoDataCallback = VideoDataCallback;

            //设置视频分辨率改变后的回调
            _videoSizeCallback = VideoSizeCallback;

            //设置事件回调
            _eventCallback = EventCallback;

            ret = Environment.Is64BitProcess ? NT.NTSmartPlayerSDK_x64.NT_SP_SetVideoSizeCallBack(_playerHandle, IntPtr.Zero, _videoSizeCallback) : NT.NTSmartPlayerSDK_x86.NT_SP_SetVideoSizeCallBack(_playerHandle, IntPtr.Zero, _videoSizeCallback);
            if (ret != 0)
            {
                throw new InvalidOperationException("Register VideoSizeCallback failed.");
            }

            //设置视频数据callback
            ret = Environment.Is64BitProcess ? NT.NTSmartPlayerSDK_x64.NT_SP_SetVideoFrameCallBack(_playerHandle, 1, IntPtr.Zero, _videoDataCallback) : NT.NTSmartPlayerSDK_x86.NT_SP_SetVideoFrameCallBack(_playerHandle, 1, IntPtr.Zero, _videoDataCallback);

            if (ret != 0)
            {
                throw new InvalidOperationException("Register VideoDataCallback failed.");
            }
        }

        /// <summary>
        /// Returns the terminal dimensions, which VideoSizeCallback may have overwritten with the
        /// stream's real size. It reads _info, so it depends on a terminal player.
        /// </summary>
        public Size GetResolution()
        {
            return new Size(_info.TerminalWidth, _info.TerminalHeight);
        }

        /// <summary>
        /// 视频分辨率改变后的回调
        /// </summary>
        private void VideoSizeCallback(IntPtr handle, IntPtr user_data, int width, int height)
        {
            // Only terminal players react to a size change. Merge-channel players that already
            // have dimensions keep their buffer, and GetTerminalData crops the larger frame to fit
            // it.
            if (_info != null)
            {
                if (!_info.IsMergeChannel || _info.TerminalWidth == 0 || _info.TerminalHeight == 0)
                {
                    // Replaces the buffer and both wrappers, so subscribers get a new
                    // CustomFrameData object from the next frame on. The new size is written back
                    // into _info so GetResolution reports it.
                    _frameBuffer = new byte[width * height * 4];
                    _videoFrameData = new VideoFrameData(width, height, _frameBuffer);
                    _frameData = new CustomFrameData(ProviderTypes, _videoFrameData);
                    _info.TerminalWidth = width;
                    _info.TerminalHeight = height;
                }
                PushLogger.WriteLineInfo($"Video Size Changed:{width},{height},IsMergeChannel:{_info.IsMergeChannel}");
            }
        }


        /// <summary>
        /// Locks on the instance and does nothing when there is no handle. Because IsPlaying is
        /// cleared only after all three calls succeed, a failure leaves it set.
        /// </summary>
        public void Stop()
        {
            lock (this)
            {
                // The event callback is unregistered first, so no status events arrive while the
                // stream is being stopped.
                if (_playerHandle != IntPtr.Zero)
                {
                    //unRegister the EventCallback
                    uint ret = Environment.Is64BitProcess ? NT.NTSmartPlayerSDK_x64.NT_SP_SetEventCallBack(_playerHandle, IntPtr.Zero, null) : NT.NTSmartPlayerSDK_x86.NT_SP_SetEventCallBack(_playerHandle, IntPtr.Zero, null);
                    if (ret != 0)
                    {
                        throw new InvalidOperationException("unRegister EventCallback failed.");
                    }

                    ret = Environment.Is64BitProcess ? NT.NTSmartPlayerSDK_x64.NT_SP_StopPullStream(_playerHandle) : NT.NTSmartPlayerSDK_x86.NT_SP_StopPullStream(_playerHandle);

                    if (ret != 0)
                    {
                        throw new InvalidOperationException("NT_SP_StopPullStream failed.");
                    }
                    PushLogger.WriteLineInfo("SmartPlayer NT_SP_StopPlay !!");
                    ret = Environment.Is64BitProcess ? NT.NTSmartPlayerSDK_x64.NT_SP_StopPlay(_playerHandle) : NT.NTSmartPlayerSDK_x86.NT_SP_StopPlay(_playerHandle);
                    if (ret != 0)
                    {
                        throw new InvalidOperationException("Stop player failed.");
                    }
                    PushLogger.WriteLineInfo("SmartPlayer Stop Successfully!!");
                    IsPlaying = false;
                }
            }
        }




        /// <summary>
        /// Needs InitPlayer to have run. The order is buffer, then URL, then start, then event
        /// callback; the event callback is registered only once playback has started.
        /// </summary>
        public void Play()
        {
            if (string.IsNullOrEmpty(_currentUrl))
            {
                throw new InvalidOperationException("url is Empty.");
            }

            uint ret = Environment.Is64BitProcess ? NT.NTSmartPlayerSDK_x64.NT_SP_SetBuffer(_playerHandle, Buffer) : NT.NTSmartPlayerSDK_x86.NT_SP_SetBuffer(_playerHandle, Buffer);
            if (ret != 0)
            {
                throw new InvalidOperationException("Set buffer failed.");
            }

            ret = Environment.Is64BitProcess ? NT.NTSmartPlayerSDK_x64.NT_SP_SetURL(_playerHandle, _currentUrl) : NT.NTSmartPlayerSDK_x86.NT_SP_SetURL(_playerHandle, _currentUrl);
            
            if (ret != 0)
            {
                throw new InvalidOperationException("Set url failed.");
            }

            //Start Player
            ret = Environment.Is64BitProcess ? NT.NTSmartPlayerSDK_x64.NT_SP_StartPlay(_playerHandle) : NT.NTSmartPlayerSDK_x86.NT_SP_StartPlay(_playerHandle);
            if (ret != 0)
            {
                throw new InvalidOperationException("Start player failed.");
            }

            ret = Environment.Is64BitProcess ? NT.NTSmartPlayerSDK_x64.NT_SP_SetEventCallBack(_playerHandle, IntPtr.Zero, _eventCallback): NT.NTSmartPlayerSDK_x86.NT_SP_SetEventCallBack(_playerHandle, IntPtr.Zero, _eventCallback);
            if (ret != 0)
            {
                throw new InvalidOperationException("Register EventCallback failed.");
            }

            PushLogger.WriteLineInfo("Start player Successfully");

            IsPlaying = true;
        }

        /// <summary>
        /// Runs its body only once because of _disposed. It calls Stop and then closes the handle,
        /// and any failure throws before _disposed is set.
        /// </summary>
        private void ReleaseResources()
        {
            if (!_disposed)
            {
                if (_playerHandle != IntPtr.Zero)
                {
                    Stop();
                    //close player
                    uint ret = Environment.Is64BitProcess ? NT.NTSmartPlayerSDK_x64.NT_SP_Close(_playerHandle) : NT.NTSmartPlayerSDK_x86.NT_SP_Close(_playerHandle);
                    if (ret != 0)
                    {
                        throw new InvalidOperationException("Close player failed.");
                    }
                    IsPlaying = false;
                    PushLogger.WriteLineInfo("ReleaseResources SmartPlayer Stop Successfully!!");

                }
                _disposed = true;
            }
        }


        /// <summary>
        /// Runs for every decoded frame. It chooses between an exact-size copy and a cropped copy,
        /// then raises VideoFrameReceived with the shared _frameData, whose buffer is reused by the
        /// next frame.
        /// </summary>
        private void VideoDataCallback(IntPtr handle, IntPtr userData, uint status, IntPtr frame)
        {
            // When no URL is set and either the terminal info or the frame data is missing, the
            // frame is logged and dropped.
            if (string.IsNullOrEmpty(_currentUrl))
            {
                if (_info == null || _frameData == null)
                {
                    PushLogger.WriteLineInfo("_frameData is null");
                    return;
                }
            }

            // Reads the native frame descriptor. The pixel data itself stays in native memory and
            // is reached through plane0_.
            NT.NT_SP_VideoFrame videoFrame = Marshal.PtrToStructure<NT.NT_SP_VideoFrame>(frame);
            if (_info == null) //means the player is used for the Guest machine url
            {
                CopyData(videoFrame);
            }
            else
            {
                // With protocol 0, only a terminal that has the terminal, the camera and
                // merge-channel enabled gets the cropped copy; every other protocol always gets
                // the cropped copy.
                if (_info.LiveProtocol == 0)
                {
                    if (_info.TerminalEnable && _info.CameraEnable && _info.IsMergeChannel)
                    {
                        GetTerminalData(videoFrame);
                    }
                    else
                    {
                        CopyData(videoFrame);
                    }
                }
                else
                {
                    GetTerminalData(videoFrame);
                }
            }

            VideoFrameReceived?.Invoke(this, _frameData);
        }

        /// <summary>
        /// 将视频流切割到_frameBuffer(即原codec中Ctrl、I2420buffer)
        /// </summary>
        private void GetTerminalData(NT.NT_SP_VideoFrame frame)
        {
            // Copies the top-left region the size of the buffer out of a frame that may be larger.
            // For example, with a 3840x1080 frame of stride 15360 and a 1920x1080 buffer, each row
            // copies 7680 bytes starting at data + row*15360.
            var height = frame.height_;
            var width = frame.width_;
            var stride = frame.stride0_;
            var data = frame.plane0_;


            var terminalWidth = _videoFrameData.Width;
            var terminalHeight = _videoFrameData.Height;
            // A frame smaller than the buffer in either dimension is skipped, which leaves the
            // previous contents in place.
            if (width < terminalWidth || height < terminalHeight)
            {
                return;
            }

            var lineSize = terminalWidth * 4;
            // Rows are copied in parallel. Each row writes to its own slice of _frameBuffer
            // (row*lineSize), so the writes do not overlap.
            Parallel.For(0, terminalHeight, (row) =>
            {
                Marshal.Copy(IntPtr.Add(data, row * stride), _frameBuffer, row * lineSize, lineSize);
            });
        }

        private void CopyData(NT.NT_SP_VideoFrame frame)
        {
            // Copies only when the frame matches the buffer size exactly. Any mismatch skips the
            // frame and keeps the previous pixels.
            if (frame.width_ != _videoFrameData.Width || frame.height_ != _videoFrameData.Height)
            {
                return;
            }
            var lineSize = frame.width_ * 4;
            for (var row = 0; row < frame.height_; row++)
            {
                // Rows are copied one at a time because stride0_ can be larger than the row's byte
                // width, so source rows are addressed by stride and packed tightly into the
                // buffer.
                Marshal.Copy(IntPtr.Add(frame.plane0_, row * frame.stride0_), _frameBuffer, row * lineSize, lineSize);
            }
        }

        /// <summary>
        /// Maps player events to LiveStatus values raised through StatusChanged. Events that are
        /// not listed, and the three error events, produce nothing.
        /// </summary>
        private void EventCallback(IntPtr handle, IntPtr userData, uint eventId, long param1, long param2, ulong param3, string param4, string param5, IntPtr param6)
        {
            switch (eventId)
            {
                // The video-start and audio-start events both report Playing.
                case (uint)NT.SP_Event.SP_EVT_STATUS_STARTING_VIDEO:
                    StatusChanged?.Invoke(this, new LiveStatusData(LiveStatus.Playing));  //直接回调NT.SP_Event.SP_EVT_STATUS_STARTING_VIDEO--->真正的正在播放

                    break;

                case (uint)NT.SP_Event.SP_EVT_STATUS_STARTING_AUDIO:
                    StatusChanged?.Invoke(this, new LiveStatusData(LiveStatus.Playing));
                    break;

                case (uint)NT.SP_Event.SP_EVT_STATUS_CONNECTING:
                    StatusChanged?.Invoke(this, new LiveStatusData(LiveStatus.Connecting));
                    break;

                case (uint)NT.SP_Event.SP_EVT_STATUS_CONNECTION_FAILED:
                    StatusChanged?.Invoke(this, new LiveStatusData(LiveStatus.ConnectFailed));
                    break;

                case (uint)NT.SP_Event.SP_EVT_STATUS_BUFFERING_START:
                    // Starts a new buffering episode by clearing the flag and recording the start
                    // time in milliseconds.
                    _bufferingStarted = false;
                    _bufferingStartTick = Environment.TickCount;
                    break;

                case (uint)NT.SP_Event.SP_EVT_STATUS_BUFFERING_PERCENT:
                    // Percent events that arrive within 2000 ms of the buffering start are
                    // dropped. For example, if buffering starts at tick 10000, an event at 11500
                    // is ignored, while one at 12100 raises BufferStart and then Buffering.
                    if (Environment.TickCount - _bufferingStartTick < _bufferingTimeout)
                    {
                        break;
                    }
                    if (!_bufferingStarted)
                    {
                        StatusChanged?.Invoke(this, new LiveStatusData(LiveStatus.BufferStart));
                        _bufferingStarted = true;
                    }
                    // param1 carries the buffering percentage.
                    StatusChanged?.Invoke(this, new LiveStatusData(LiveStatus.Buffering, (int)param1));

                    break;

                case (uint)NT.SP_Event.SP_EVT_STATUS_BUFFERING_END:
                    // BufferOver is raised even when the 2000 ms window kept BufferStart from
                    // being raised.
                    _bufferingStarted = false;
                    StatusChanged?.Invoke(this, new LiveStatusData(LiveStatus.BufferOver));
                    break;

                case (uint)NT.SP_Event.SP_EVT_STAINFO_DOWNLOADSPEED:
                    // param1 is treated as bytes per second.
                    var speed = (int)param1;

                    // Logs at most once a minute, and only when the speed is at most 100 KB/s. For
                    // example, 51200 B/s logs as 409 kbps (51200*8/1000) and 50 KB/s (51200/1024).
                    if (DateTime.UtcNow - _lastTime >= TimeSpan.FromMinutes(1) && speed / 1024 <= 100)
                    {
                        _lastTime = DateTime.UtcNow;
                        PushLogger.WriteLineInfo("DownloadSpeed: " + (speed * 8 / 1000).ToString() + "kbps " + (speed / 1024).ToString() + "KB/s");
                    }

                    break;

                case (uint)NT.SP_Event.SP_EVT_CLOSED:
                    // param1 is passed along with the Stopping status.
                    StatusChanged?.Invoke(this, new LiveStatusData(LiveStatus.Stopping, (int)param1));
                    break;

                case (uint)NT.SP_Event.SP_EVT_ERROR_STREAMNOTFOUND:
                    break;

                case (uint)NT.SP_Event.SP_EVT_ERROR_NETWORKFAILED:
                    break;

                case (uint)NT.SP_Event.SP_EVT_ERROR_CONNECTFAILED:
                    break;
            }
        }

        /// <summary>
        /// Frees the native player once, then suppresses the finalizer so the release does not run
        /// a second time.
        /// </summary>
        public void Dispose()
        {
            ReleaseResources();
            GC.SuppressFinalize(this);
        }
    }

}

// Stand-in for the NT (Daniu) smart publisher/player SDK, a native library no registry serves.
// It keeps player handles, URLs and callbacks; it pulls and decodes no stream, so no frame
// arrives. Its client-key registration is a licence check and always refuses.
using System;
using System.Collections.Concurrent;

namespace NT
{
    /// <summary>
    /// The player entry points (64-bit build). Every call returns 0 on success and a nonzero code
    /// on failure, as the native SDK does.
    /// </summary>
    public class NTSmartPlayerSDK_x64
    {
        private const uint Ok = 0;
        private const uint Failed = 1;
        private static readonly ConcurrentDictionary<IntPtr, string> _players = new ConcurrentDictionary<IntPtr, string>();
        private static long _lastHandle;
        private static bool _initialized;

        /// <summary>
        /// Only the derived 32-bit binding is built from this class.
        /// </summary>
        protected NTSmartPlayerSDK_x64()
        {
        }

        /// <summary>
        /// Registers a client key: the stand-in never accepts one.
        /// </summary>
        public static uint NT_SP_SetSDKClientKey(string cid, string key, int reserve1, IntPtr reserve2)
        {
            return Failed;
        }

        /// <summary>
        /// Initializes the SDK.
        /// </summary>
        public static uint NT_SP_Init(uint flag, IntPtr pReserve)
        {
            _initialized = true;
            return Ok;
        }

        /// <summary>
        /// Opens a player and returns its handle.
        /// </summary>
        public static uint NT_SP_Open(out IntPtr pHandle, IntPtr hwnd, uint flag, IntPtr pReserve)
        {
            pHandle = IntPtr.Zero;
            if (!_initialized)
            {
                return Failed;
            }
            pHandle = new IntPtr(System.Threading.Interlocked.Increment(ref _lastHandle));
            _players[pHandle] = string.Empty;
            return Ok;
        }

        /// <summary>
        /// Closes a player; its handle is no longer valid.
        /// </summary>
        public static uint NT_SP_Close(IntPtr handle) => _players.TryRemove(handle, out _) ? Ok : Failed;

        /// <summary>
        /// Turns fast startup on or off.
        /// </summary>
        public static uint NT_SP_SetFastStartup(IntPtr handle, int isFastStartup) => Known(handle);

        /// <summary>
        /// Turns low latency mode on or off.
        /// </summary>
        public static uint NT_SP_SetLowLatencyMode(IntPtr handle, int mode) => Known(handle);

        /// <summary>
        /// Turns download speed reports on or off.
        /// </summary>
        public static uint NT_SP_SetReportDownloadSpeed(IntPtr handle, int is_report, int report_interval) => Known(handle);

        /// <summary>
        /// Sets or clears the callback told of the video size.
        /// </summary>
        public static uint NT_SP_SetVideoSizeCallBack(IntPtr handle, IntPtr call_back_data, SP_SDKVideoSizeCallBack call_back) => Known(handle);

        /// <summary>
        /// Sets or clears the callback that receives decoded frames.
        /// </summary>
        public static uint NT_SP_SetVideoFrameCallBack(IntPtr handle, int frame_format, IntPtr call_back_data, SP_SDKVideoFrameCallBack call_back) => Known(handle);

        /// <summary>
        /// Sets or clears the event callback.
        /// </summary>
        public static uint NT_SP_SetEventCallBack(IntPtr handle, IntPtr call_back_data, SP_SDKEventCallBack call_back) => Known(handle);

        /// <summary>
        /// Sets the buffer time in milliseconds; it must not be negative.
        /// </summary>
        public static uint NT_SP_SetBuffer(IntPtr handle, int buffer) => buffer >= 0 ? Known(handle) : Failed;

        /// <summary>
        /// Mutes or unmutes the sound.
        /// </summary>
        public static uint NT_SP_SetMute(IntPtr handle, int is_mute) => Known(handle);

        /// <summary>
        /// Sets the URL to play; it must not be empty.
        /// </summary>
        public static uint NT_SP_SetURL(IntPtr handle, string url)
        {
            if (string.IsNullOrWhiteSpace(url) || !_players.ContainsKey(handle))
            {
                return Failed;
            }
            _players[handle] = url;
            return Ok;
        }

        /// <summary>
        /// Switches a player to another URL.
        /// </summary>
        public static uint NT_SP_SwitchURL(IntPtr handle, string url, int is_fast_startup, uint flag) => NT_SP_SetURL(handle, url);

        /// <summary>
        /// Starts playing; fails without a URL.
        /// </summary>
        public static uint NT_SP_StartPlay(IntPtr handle)
        {
            return _players.TryGetValue(handle, out var url) && !string.IsNullOrEmpty(url) ? Ok : Failed;
        }

        /// <summary>
        /// Stops playing.
        /// </summary>
        public static uint NT_SP_StopPlay(IntPtr handle) => Known(handle);

        /// <summary>
        /// Stops pulling the stream.
        /// </summary>
        public static uint NT_SP_StopPullStream(IntPtr handle) => Known(handle);

        /// <summary>
        /// Stops recording.
        /// </summary>
        public static uint NT_SP_StopRecorder(IntPtr handle) => Known(handle);

        private static uint Known(IntPtr handle) => _players.ContainsKey(handle) ? Ok : Failed;
    }
}

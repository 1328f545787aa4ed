// Stand-in for the NT (Daniu) smart publisher/player SDK, a native library no registry serves.
// It keeps handles, layers and URLs, checks settings and accepts pictures; it encodes and sends nothing.
// Its client-key registration is a licence check and always refuses.
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Text;

namespace NT
{
    /// <summary>
    /// The publisher entry points (64-bit build). Every call returns 0 on success and a nonzero
    /// code on failure, as the native SDK does.
    /// </summary>
    public class NTSmartPublisherSDK_x64
    {
        private const uint Ok = 0;
        private const uint Failed = 1;
        private static readonly string[] _audioInputDevices = { "Microphone (stand-in)" };
        private static readonly ConcurrentDictionary<IntPtr, NTPublisherState> _publishers = new ConcurrentDictionary<IntPtr, NTPublisherState>();
        private static readonly IntPtr _blankImage = AllocateBlankImage();
        private static long _lastHandle;
        private static bool _initialized;

        /// <summary>
        /// Only the derived 32-bit binding is built from this class.
        /// </summary>
        protected NTSmartPublisherSDK_x64()
        {
        }

        /// <summary>
        /// The open publishers by handle, for inspecting what the stand-in was told.
        /// </summary>
        public static ConcurrentDictionary<IntPtr, NTPublisherState> Publishers => _publishers;

        /// <summary>
        /// Registers a client key: the stand-in never accepts one.
        /// </summary>
        public static uint NT_PB_SetSDKClientKey(string cid, string key, int reserve1, IntPtr reserve2)
        {
            return Failed;
        }

        /// <summary>
        /// Initializes the SDK.
        /// </summary>
        public static uint NT_PB_Init(uint flag, IntPtr pReserve)
        {
            _initialized = true;
            return Ok;
        }

        /// <summary>
        /// Uninitializes the SDK; fails when it was not initialized.
        /// </summary>
        public static uint NT_PB_UnInit()
        {
            if (!_initialized)
            {
                return Failed;
            }
            _initialized = false;
            return Ok;
        }

        /// <summary>
        /// Opens a publisher and returns its handle.
        /// </summary>
        public static uint NT_PB_Open(ref IntPtr pHandle, uint video_option, uint auido_option, uint flag, IntPtr pReserve)
        {
            if (!_initialized)
            {
                return Failed;
            }
            pHandle = new IntPtr(System.Threading.Interlocked.Increment(ref _lastHandle));
            _publishers[pHandle] = new NTPublisherState();
            return Ok;
        }

        /// <summary>
        /// Closes a publisher; its handle is no longer valid.
        /// </summary>
        public static uint NT_PB_Close(IntPtr handle)
        {
            return _publishers.TryRemove(handle, out _) ? Ok : Failed;
        }

        /// <summary>
        /// Sets or clears the event callback; the stand-in raises no events.
        /// </summary>
        public static uint NT_PB_SetEventCallBack(IntPtr handle, IntPtr call_back_data, NT_PB_SDKEventCallBack call_back) => With(handle, null);

        /// <summary>
        /// Counts the audio input devices.
        /// </summary>
        public static uint NT_PB_GetAuidoInputDeviceNumber(ref int pNumer)
        {
            pNumer = _audioInputDevices.Length;
            return Ok;
        }

        /// <summary>
        /// Writes an audio input device's name as UTF-8 into the buffer.
        /// </summary>
        public static uint NT_PB_GetAuidoInputDeviceName(uint device_id, byte[] device_name, uint device_name_length)
        {
            if (device_id >= _audioInputDevices.Length || device_name == null)
            {
                return Failed;
            }
            var name = Encoding.UTF8.GetBytes(_audioInputDevices[device_id]);
            Array.Copy(name, device_name, Math.Min(name.Length, Math.Min(device_name.Length, (int)device_name_length) - 1));
            return Ok;
        }

        /// <summary>
        /// Chooses the audio input device.
        /// </summary>
        public static uint NT_PB_SetAuidoInputDeviceId(IntPtr handle, uint device_id)
        {
            return device_id < _audioInputDevices.Length ? With(handle, null) : Failed;
        }

        /// <summary>
        /// Turns noise suppression on or off.
        /// </summary>
        public static uint NT_PB_SetNoiseSuppression(IntPtr handle, int isNS) => With(handle, null);

        /// <summary>
        /// Turns automatic gain control on or off.
        /// </summary>
        public static uint NT_PB_SetAGC(IntPtr handle, int isAGC) => With(handle, null);

        /// <summary>
        /// Turns echo cancellation on or off.
        /// </summary>
        public static uint NT_PB_SetEchoCancellation(IntPtr handle, int isCancel, int delay) => With(handle, null);

        /// <summary>
        /// Turns voice activity detection on or off.
        /// </summary>
        public static uint NT_PB_SetVAD(IntPtr handle, int is_vad) => With(handle, null);

        /// <summary>
        /// Mutes or unmutes the audio.
        /// </summary>
        public static uint NT_PB_SetMute(IntPtr handle, int is_mute) => With(handle, null);

        /// <summary>
        /// Sets the output frame rate; it must be positive.
        /// </summary>
        public static uint NT_PB_SetFrameRate(IntPtr handle, uint frame_rate) => frame_rate > 0 ? With(handle, null) : Failed;

        /// <summary>
        /// Sets the average video bit rate in kbit/s; it must be positive.
        /// </summary>
        public static uint NT_PB_SetVideoBitRate(IntPtr handle, int kbit_rate) => kbit_rate > 0 ? With(handle, null) : Failed;

        /// <summary>
        /// Sets the highest video bit rate in kbit/s; it must be positive.
        /// </summary>
        public static uint NT_PB_SetVideoMaxBitRate(IntPtr handle, int kbit_rate) => kbit_rate > 0 ? With(handle, null) : Failed;

        /// <summary>
        /// Sets the key frame interval in frames; it must be positive.
        /// </summary>
        public static uint NT_PB_SetVideoKeyFrameInterval(IntPtr handle, int interval) => interval > 0 ? With(handle, null) : Failed;

        /// <summary>
        /// Sets the encoder profile.
        /// </summary>
        public static uint NT_PB_SetVideoEncoderProfile(IntPtr handle, int profile) => With(handle, null);

        /// <summary>
        /// Sets the encoder speed.
        /// </summary>
        public static uint NT_PB_SetVideoEncoderSpeed(IntPtr handle, int speed) => With(handle, null);

        /// <summary>
        /// Removes every layer.
        /// </summary>
        public static uint NT_PB_ClearLayersConfig(IntPtr handle, int reserve, uint flag, IntPtr pReserve)
        {
            return With(handle, p => p.Layers.Clear());
        }

        /// <summary>
        /// Adds a layer from a configuration that starts with NT_PB_LayerBaseConfig; its type must
        /// match layer_type.
        /// </summary>
        public static uint NT_PB_AddLayerConfig(IntPtr handle, int reserve, IntPtr pLayerConfig, int layer_type, uint flag, IntPtr pReserve)
        {
            if (pLayerConfig == IntPtr.Zero)
            {
                return Failed;
            }
            var config = Marshal.PtrToStructure<NT_PB_LayerBaseConfig>(pLayerConfig);
            if (config.type_ != layer_type)
            {
                return Failed;
            }
            return With(handle, p => p.Layers[config.index_] = config);
        }

        /// <summary>
        /// Shows or hides a layer that was added.
        /// </summary>
        public static uint NT_PB_EnableLayer(IntPtr handle, int reserve, int index, int enable)
        {
            return WithLayer(handle, index, (p, layer) =>
            {
                layer.enable_ = enable;
                p.Layers[index] = layer;
            });
        }

        /// <summary>
        /// Moves a layer that was added.
        /// </summary>
        public static uint NT_PB_UpdateLayerRegion(IntPtr handle, int reserve, int index, ref NT_PB_RectRegion region)
        {
            var r = region;
            return WithLayer(handle, index, (p, layer) =>
            {
                layer.region_ = r;
                p.Layers[index] = layer;
            });
        }

        /// <summary>
        /// Posts a picture to a layer that was added; it needs a size and a first plane.
        /// </summary>
        public static uint NT_PB_PostLayerImage(IntPtr handle, int reserve, int index, ref NT_PB_Image image, uint flag, IntPtr pReserve)
        {
            if (image.width_ <= 0 || image.height_ <= 0 || image.plane_ == null || image.plane_[0] == IntPtr.Zero)
            {
                return Failed;
            }
            return WithLayer(handle, index, (p, layer) => p.PostedLayers.Add(index));
        }

        /// <summary>
        /// Returns a blank picture for the caller to copy and fill.
        /// </summary>
        public static IntPtr NT_PB_AllocateImage()
        {
            return _blankImage;
        }

        /// <summary>
        /// Releases pictures from NT_PB_AllocateImage.
        /// </summary>
        public static uint NT_PB_FreeImage(ref NT_PB_Image[] images)
        {
            return images == null ? Failed : Ok;
        }

        /// <summary>
        /// Sets or clears the callback that receives the mixed preview; the stand-in renders none.
        /// </summary>
        public static uint NT_PB_SetVideoPreviewImageCallBack(IntPtr handle, int image_format, IntPtr call_back_data, NT_PB_SDKVideoPreviewImageCallBack call_back) => With(handle, null);

        /// <summary>
        /// Starts the preview.
        /// </summary>
        public static uint NT_PB_StartPreview(IntPtr handle, uint video_type, IntPtr pReserve) => With(handle, p => p.IsPreviewing = true);

        /// <summary>
        /// Stops the preview.
        /// </summary>
        public static uint NT_PB_StopPreview(IntPtr handle) => With(handle, p => p.IsPreviewing = false);

        /// <summary>
        /// Sets the URL to publish to; it must not be empty.
        /// </summary>
        public static uint NT_PB_SetURL(IntPtr handle, string url, IntPtr pReserve)
        {
            return string.IsNullOrWhiteSpace(url) ? Failed : With(handle, p => p.Url = url);
        }

        /// <summary>
        /// Starts publishing; fails without a URL or when already publishing.
        /// </summary>
        public static uint NT_PB_StartPublisher(IntPtr handle, IntPtr pReserve)
        {
            if (!_publishers.TryGetValue(handle, out var p) || string.IsNullOrEmpty(p.Url) || p.IsPublishing)
            {
                return Failed;
            }
            p.IsPublishing = true;
            return Ok;
        }

        /// <summary>
        /// Stops publishing; fails when not publishing.
        /// </summary>
        public static uint NT_PB_StopPublisher(IntPtr handle)
        {
            if (!_publishers.TryGetValue(handle, out var p) || !p.IsPublishing)
            {
                return Failed;
            }
            p.IsPublishing = false;
            return Ok;
        }

        private static uint With(IntPtr handle, Action<NTPublisherState> action)
        {
            if (!_publishers.TryGetValue(handle, out var p))
            {
                return Failed;
            }
            lock (p)
            {
                action?.Invoke(p);
            }
            return Ok;
        }

        private static uint WithLayer(IntPtr handle, int index, Action<NTPublisherState, NT_PB_LayerBaseConfig> action)
        {
            if (!_publishers.TryGetValue(handle, out var p) || !p.Layers.TryGetValue(index, out var layer))
            {
                return Failed;
            }
            lock (p)
            {
                action(p, layer);
            }
            return Ok;
        }

        private static IntPtr AllocateBlankImage()
        {
            var size = Marshal.SizeOf<NT_PB_Image>();
            var ptr = Marshal.AllocHGlobal(size);
            Marshal.Copy(new byte[size], 0, ptr, size);
            return ptr;
        }
    }
}

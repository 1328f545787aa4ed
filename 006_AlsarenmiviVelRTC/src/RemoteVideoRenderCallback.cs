/*
 * Caches frame state for each remote user and passes each new frame to an action supplied by the
 * caller. Every call looks up or creates the entry for that userId. It routes the frame data
 * through the entry's ImageDateBuffer, then updates the entry's VideoFrameData, recreating it only
 * when the width or height changes.
 */
using System;
using System.Collections.Concurrent;
using ManageLiteAV;
using Alsaren.miviVel.Push.Configuration;

namespace Alsaren.miviVel.RTC
{
    public class RemoteVideoRenderCallback : ITRTCVideoRenderCallback
    {
        private readonly Action<RemoteVideoFrameData, TRTCVideoStreamType> _frameArrivedCallback;
        private ConcurrentDictionary<string, RemoteVideoFrameData> _remoteFrameCaches = new ConcurrentDictionary<string, RemoteVideoFrameData>();

        public RemoteVideoRenderCallback(Action<RemoteVideoFrameData, TRTCVideoStreamType> frameArrivedCallback)
        {
            _frameArrivedCallback = frameArrivedCallback;
        }

        public void onRenderVideoFrame(string userId, TRTCVideoStreamType streamType, TRTCVideoFrame frame)
        {
            if (!_remoteFrameCaches.ContainsKey(userId))
            {
                // Entries are keyed by userId and are never removed here, so each user seen keeps
                // one cache entry.
                _remoteFrameCaches[userId] = new RemoteVideoFrameData(userId);
            }
            var frameCache = _remoteFrameCaches[userId];
            uint height = frame.height;
            uint width = frame.width;
            // The buffer is sized for the current frame before its data is set, with 4 passed
            // alongside width and height.
            frameCache.ImageDateBuffer.SetBufferSize(width, height, 4);
            frameCache.ImageDateBuffer.SetBuffer(frame.data);
            // The bytes handed on come from the buffer after SetBuffer, not directly from
            // frame.data.
            byte[] rgb2 = frameCache.ImageDateBuffer.GetBuffer();
            
            if (frameCache.Data == null || (frameCache.Data != null && (frameCache.Data.Width != width || frameCache.Data.Height != height)))
            {
                frameCache.Data = new VideoFrameData((int)width, (int)height, rgb2);
            }
            else
            {
                frameCache.Data.Data = rgb2;
            }

            // The callback receives the whole cache entry for the user, not only its
            // VideoFrameData.
            _frameArrivedCallback?.Invoke(frameCache, streamType);
        }
    }
}

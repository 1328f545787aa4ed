/*
 * Passes locally rendered TRTC video frames to an action supplied by the caller, reusing one
 * VideoFrameData across frames. A new object is made only when none exists yet or the frame size
 * changes. Otherwise only its Data reference is replaced, so the receiver usually gets the same
 * instance on each call.
 */
using System;
using ManageLiteAV;
using Alsaren.miviVel.Push.Configuration;

namespace Alsaren.miviVel.RTC
{
    public class LocalVideoRenderCallback : ITRTCVideoRenderCallback
    {
        private readonly Action<VideoFrameData, TRTCVideoStreamType> _frameArrivedCallback;
        private VideoFrameData _localdata;
        public LocalVideoRenderCallback(Action<VideoFrameData, TRTCVideoStreamType> frameArrivedCallback)
        {
            _frameArrivedCallback = frameArrivedCallback;

        }
        public void onRenderVideoFrame(string userId, TRTCVideoStreamType streamType, TRTCVideoFrame frame)
        {
            // The null check comes first, so Width and Height are never read from a missing
            // object.
            if (_localdata == null || (_localdata != null && (_localdata.Width != frame.width || _localdata.Height != frame.height) ))
            {
               _localdata= new VideoFrameData((int)frame.width, (int)frame.height, frame.data);
            }
            else
            {
                _localdata.Data = frame.data;
            }
            _frameArrivedCallback?.Invoke(_localdata,streamType);
        }
    }
}

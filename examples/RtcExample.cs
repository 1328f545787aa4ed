/*
 * Prints the counts and identifiers of the TRTC cameras, microphones and speakers, then selects
 * the camera at the given index. It then feeds a small hand-built frame through
 * LocalVideoRenderCallback to show the VideoFrameData passed to its delegate.
 */
using System;
using Alsaren.miviVel.Push.Configuration;
using Alsaren.miviVel.RTC;
using ManageLiteAV;

namespace miviVel.Examples
{
    /// <summary>
    /// rtc [cameraIndex]: lists the TRTC devices, selects a camera and turns a rendered frame
    /// into a VideoFrameData.
    /// </summary>
    internal static class RtcExample
    {
        public static int Run(string[] args)
        {
            Console.WriteLine($"cameras: {TRTCDeviceApi.GetCameraDeviceCount()}, mics: {TRTCDeviceApi.GetMicDeviceCount()}, speakers: {TRTCDeviceApi.GetSpeakerDeviceCount()}");
            for (var i = 0; i < TRTCDeviceApi.GetCameraDeviceCount(); i++)
            {
                Console.WriteLine($"  camera {i}: {TRTCDeviceApi.GetCameraDevicePID(i)}");
            }
            Console.WriteLine($"  mic 0: {TRTCDeviceApi.GetMicDevicePID(0)}");
            Console.WriteLine($"  speaker 0: {TRTCDeviceApi.GetSpeakerDevicePID(0)}");

            // A missing or non-numeric argument selects camera 0.
            var index = args.Length > 0 && int.TryParse(args[0], out var n) ? n : 0;
            var camera = TRTCDeviceApi.GetCameraDevicePID(index);
            TRTCDeviceApi.SetCurrentCameraDevice(camera);
            Console.WriteLine($"selected camera: {camera}");

            VideoFrameData frame = null;
            var callback = new LocalVideoRenderCallback((data, streamType) => frame = data);
            // A 24-byte buffer for a 4x3 frame, with only the first byte set to 0xFF, so the
            // printed first byte shows that the data reached the result.
            var pixels = new byte[4 * 3 * 2];
            pixels[0] = 0xFF;
            callback.onRenderVideoFrame("local", TRTCVideoStreamType.TRTCVideoStreamTypeBig, new TRTCVideoFrame { width = 4, height = 3, data = pixels });
            // frame stays null unless the callback invoked the delegate before onRenderVideoFrame
            // returned.
            Console.WriteLine($"frame: {frame.Width}x{frame.Height}, {frame.Data.Length} bytes, first byte {frame.Data[0]}");
            return 0;
        }
    }
}

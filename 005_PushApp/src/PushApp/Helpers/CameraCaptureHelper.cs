/*
 * Captures frames from one DirectShow video device and republishes each one as raw 32-bit ARGB
 * pixels through VideoFrameReceived. Start opens the device by moniker at a given capability and
 * subscribes OnNewFrame. Stop unsubscribes and releases the device. OnNewFrame copies each frame
 * into a pixel buffer kept across frames, and hands subscribers the same CustomFrameData object
 * every time.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Accord.Video;
using Accord.Video.DirectShow;
using Alsaren.miviVel.Push.Configuration;

namespace PushApp.Helpers
{
    public class CameraCaptureHelper : IDataProvider
    {
        private VideoCaptureDevice _videoSource;
        private VideoFrameData _cameraData;
        private CustomFrameData _frameData;

        public CameraCaptureHelper(string key)
        {
            ProviderTypes = new List<string>();
            Key = key;
        }

        public bool IsRunning { get; set; }

        public IList<string> ProviderTypes { get; }

        public string Key { get; }

        public event EventHandler<CustomFrameData> VideoFrameReceived;

        private byte[] _cameraBytes = new byte[0];

        public void Start(string monikerString, VideoCapabilities resolution)
        {
            // Does nothing while a device is already open or when the moniker is blank, so a
            // second Start only takes effect after Stop.
            if (_videoSource == null && !string.IsNullOrWhiteSpace(monikerString))
            {
                _videoSource = new VideoCaptureDevice(monikerString);
                _videoSource.NewFrame += OnNewFrame;
                _videoSource.VideoResolution = resolution;
                _videoSource.Start();
                IsRunning = true;
                PushLogger.WriteLineInfo("Start Capture Success!");
            }
        }

        public void Stop()
        {
            // Stop also releases a device that has stopped by itself, so a later Start can open
            // it again.
            if (_videoSource != null)
            {
                _videoSource.NewFrame -= OnNewFrame;
                _videoSource.Stop();
                _videoSource = null;
                IsRunning = false;
                PushLogger.WriteLineInfo("Stop Capture Success!");
            }
        }

        private void OnNewFrame(object sender, NewFrameEventArgs eventArgs)
        {
            Bitmap bitmap = eventArgs.Frame;
            System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits(
                new Rectangle(0, 0, bitmap.Width, bitmap.Height),
                ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

            // At 32 bits per pixel the stride is at least Width * 4. A 1280x720 frame with a
            // 5120-byte stride needs 3,686,400 bytes.
            int bytes = bitmapData.Stride * bitmap.Height;
            if (_cameraBytes.Length != bytes)
                Array.Resize(ref _cameraBytes, bytes);

            Marshal.Copy(bitmapData.Scan0, _cameraBytes, 0, bytes);
            // Scan0 is only valid while the bits are locked, so the copy must finish before
            // unlocking.
            bitmap.UnlockBits(bitmapData);

            if (_cameraData == null)
            {
                _cameraData = new VideoFrameData(bitmap.Width, bitmap.Height, _cameraBytes);
                _frameData = new CustomFrameData(ProviderTypes, _cameraData);
            }
            else
            {
                _cameraData.Width = bitmap.Width;
                _cameraData.Height = bitmap.Height;
                _cameraData.Data = _cameraBytes;
            }

            // Handlers run synchronously on the thread that raised NewFrame. The next frame
            // overwrites the same buffer, so a handler that keeps pixels must copy them.
            VideoFrameReceived?.Invoke(this, _frameData);

        }
    }
}

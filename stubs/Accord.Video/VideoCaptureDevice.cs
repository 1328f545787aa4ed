// Stand-in for the Accord.Video / Accord.Video.DirectShow camera libraries, which no registry serves.
using System.Drawing;
using System.Threading;

namespace Accord.Video.DirectShow
{
    /// <summary>
    /// A capture device opened by its moniker. While running, it raises NewFrame about 15 times a
    /// second with a 32bpp frame of the chosen size whose grey level steps with each frame.
    /// </summary>
    public class VideoCaptureDevice
    {
        internal const string CameraMoniker = @"@device:pnp:\\?\usb#vid_0001&pid_0001#standin-camera";
        internal const string CaptureCardMoniker = @"@device:pnp:\\?\pci#ven_0002&dev_0002#standin-capture";
        private Thread _thread;
        private volatile bool _stopping;

        /// <summary>
        /// Opens the device with the given moniker.
        /// </summary>
        public VideoCaptureDevice(string deviceMoniker)
        {
            Source = deviceMoniker;
            VideoCapabilities = deviceMoniker == CaptureCardMoniker
                ? new[] { new VideoCapabilities(1280, 720), new VideoCapabilities(1920, 1080) }
                : new[] { new VideoCapabilities(320, 240), new VideoCapabilities(640, 480), new VideoCapabilities(1920, 1080) };
        }

        /// <summary>
        /// Raised on the capture thread for each frame.
        /// </summary>
        public event NewFrameEventHandler NewFrame;

        /// <summary>
        /// The moniker the device was opened with.
        /// </summary>
        public string Source { get; }

        /// <summary>
        /// The sizes the device can capture at.
        /// </summary>
        public VideoCapabilities[] VideoCapabilities { get; }

        /// <summary>
        /// The size to capture at; the first capability when not set.
        /// </summary>
        public VideoCapabilities VideoResolution { get; set; }

        /// <summary>
        /// True while the capture thread runs.
        /// </summary>
        public bool IsRunning => _thread != null && _thread.IsAlive;

        /// <summary>
        /// Starts capturing on a background thread.
        /// </summary>
        public void Start()
        {
            if (IsRunning)
            {
                return;
            }
            _stopping = false;
            var size = (VideoResolution ?? VideoCapabilities[0]).FrameSize;
            _thread = new Thread(() => Capture(size)) { IsBackground = true };
            _thread.Start();
        }

        /// <summary>
        /// Stops capturing and waits for the capture thread to end.
        /// </summary>
        public void Stop()
        {
            _stopping = true;
            if (_thread != null && _thread != Thread.CurrentThread)
            {
                _thread.Join();
            }
        }

        private void Capture(Size size)
        {
            var level = 0;
            using (var frame = new Bitmap(size.Width, size.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
            {
                while (!_stopping)
                {
                    level = (level + 8) % 256;
                    using (var g = Graphics.FromImage(frame))
                    {
                        g.Clear(Color.FromArgb(255, level, level, level));
                    }
                    NewFrame?.Invoke(this, new NewFrameEventArgs(frame));
                    Thread.Sleep(66);
                }
            }
        }
    }
}

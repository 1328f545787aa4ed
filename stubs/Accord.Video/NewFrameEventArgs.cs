// Stand-in for the Accord.Video / Accord.Video.DirectShow camera libraries, which no registry serves.
using System;
using System.Drawing;

namespace Accord.Video
{
    /// <summary>
    /// Carries one captured frame to the NewFrame handlers.
    /// </summary>
    public class NewFrameEventArgs : EventArgs
    {
        /// <summary>
        /// The frame; it belongs to the device and is valid only during the handler.
        /// </summary>
        public Bitmap Frame { get; }

        /// <summary>
        /// Wraps a frame.
        /// </summary>
        public NewFrameEventArgs(Bitmap frame)
        {
            Frame = frame;
        }
    }
}

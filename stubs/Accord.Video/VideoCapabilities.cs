// Stand-in for the Accord.Video / Accord.Video.DirectShow camera libraries, which no registry serves.
using System.Drawing;

namespace Accord.Video.DirectShow
{
    /// <summary>
    /// A frame size a device can capture at.
    /// </summary>
    public class VideoCapabilities
    {
        /// <summary>
        /// Frame size in pixels.
        /// </summary>
        public Size FrameSize { get; }

        /// <summary>
        /// Describes a capture size.
        /// </summary>
        public VideoCapabilities(int width, int height)
        {
            FrameSize = new Size(width, height);
        }
    }
}

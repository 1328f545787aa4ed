namespace Alsaren.miviVel.Push.Configuration
{
    /// <summary>
    /// One video frame: its size in pixels and its pixel bytes (four bytes a pixel).
    /// </summary>
    public class VideoFrameData
    {
        /// <summary>
        /// Frame width in pixels.
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// Frame height in pixels.
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// The pixel bytes; producers may reuse the array from one frame to the next.
        /// </summary>
        public byte[] Data { get; set; }

        /// <summary>
        /// Creates a frame over the given bytes without copying them.
        /// </summary>
        public VideoFrameData(int width, int height, byte[] data)
        {
            Width = width;
            Height = height;
            Data = data;
        }
    }
}

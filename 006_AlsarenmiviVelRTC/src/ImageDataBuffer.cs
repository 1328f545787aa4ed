using System;

namespace Alsaren.miviVel.RTC
{
    /// <summary>
    /// A pixel buffer sized for a frame and reused while the size stays the same.
    /// </summary>
    public class ImageDataBuffer
    {
        private byte[] _buffer = new byte[0];

        /// <summary>
        /// Sizes the buffer to width × height × bytesPerPixel, making a new array only when that
        /// size changes.
        /// </summary>
        public void SetBufferSize(uint width, uint height, int bytesPerPixel)
        {
            var length = (int)(width * height) * bytesPerPixel;
            if (_buffer.Length != length)
            {
                _buffer = new byte[length];
            }
        }

        /// <summary>
        /// Copies as much of the data as the buffer holds.
        /// </summary>
        public void SetBuffer(byte[] data)
        {
            if (data != null)
            {
                Array.Copy(data, _buffer, Math.Min(data.Length, _buffer.Length));
            }
        }

        /// <summary>
        /// The buffer itself, not a copy.
        /// </summary>
        public byte[] GetBuffer()
        {
            return _buffer;
        }
    }
}

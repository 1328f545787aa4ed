/*
 * Declares the contract for sources of a mixed frame, the pointer-based frame they return, and the
 * supported pixel formats.
 */
using System;

namespace Alsaren.miviVel.RTC
{
    public interface IImageMixer
    {
        MixedImage GetMixedImage();
    }

    public struct MixedImage
    {
        public IntPtr Scan0;
        public int Width;
        public int Height;
        public CapturePixelFormat PixelFormat;
    }

    public enum CapturePixelFormat
    {
        Format24bppRgb = 3,
        Format32bppRgb = 4
    }
}

/*
 * Describes a capture frame and lets capture device types share one such frame. CaptureImage sizes
 * its byte buffer from the width, the height and the pixel format. The device classes only keep
 * the image given to their constructor.
 */
namespace Alsaren.miviVel.RTC
{
    public class CaptureImage
    {
        public int Height { get; }
        public int Width { get; }
        public CapturePixelFormat PixelFormat { get; }
        public int Stride { get; }
        public int RowLength { get; }
        public byte[] ImageBuffer { get; }

        public CaptureImage(int width, int height, CapturePixelFormat pixelFormat)
        {
            Height = height;
            Width = width;
            PixelFormat = pixelFormat;
            // The pixel format enum value is used as bytes per pixel, so a width of 10 at 32bpp
            // gives a RowLength of 40.
            RowLength = Width * (int)pixelFormat;
            // Rows are padded to a multiple of 4 bytes. Example: width 10 with 24bpp gives
            // RowLength 30 and Stride 32.
            Stride = RowLength + (RowLength % 4 == 0 ? 0 : 4 - RowLength % 4);
            // The buffer holds every padded row, so a height of 5 with a Stride of 32 gives 160
            // bytes.
            ImageBuffer = new byte[height * Stride];
        }
    }

    public abstract class CaptureDeviceBase
    {
        public CaptureImage CaptureImage { get; }

        protected CaptureDeviceBase(CaptureImage captureImage)
        {
            CaptureImage = captureImage;
        }
    }

    public class CameraCapture : CaptureDeviceBase
    {
        public CameraCapture(CaptureImage captureImage) : base(captureImage)
        {
        }
	}

    public class TerminalCapture : CaptureDeviceBase
    {
        public TerminalCapture(CaptureImage captureImage) : base(captureImage)
        {
        }
    }
}

/*
 * Checks the RTC layer. TRTCDeviceApi counts and selects camera, microphone and speaker devices.
 * Local and remote render callbacks turn into VideoFrameData. CaptureImage pads each row.
 */
using Alsaren.miviVel.Push.Configuration;
using Alsaren.miviVel.RTC;
using ManageLiteAV;
using Xunit;

namespace miviVel.Tests.RTC
{
    public class RtcTests
    {
        [Fact]
        public void DeviceApiCountsAndSelectsDevices()
        {
            Assert.Equal(2, TRTCDeviceApi.GetCameraDeviceCount());
            Assert.Equal(1, TRTCDeviceApi.GetMicDeviceCount());
            Assert.Equal(2, TRTCDeviceApi.GetSpeakerDeviceCount());
            Assert.Equal("standin-speaker-1", TRTCDeviceApi.GetSpeakerDevicePID(1));
            // Index 1 is past the single microphone, and the lookup gives an empty string rather
            // than throwing.
            Assert.Equal(string.Empty, TRTCDeviceApi.GetMicDevicePID(1));

            TRTCDeviceApi.SetCurrentCameraDevice(TRTCDeviceApi.GetCameraDevicePID(1));
            // Selecting a camera by its id sets it on the shared cloud instance.
            Assert.Equal("standin-camera-1", ITRTCCloud.getTRTCShareInstance().CurrentCameraDevice);
        }

        [Fact]
        public void RenderCallbacksTurnFramesIntoVideoFrameData()
        {
            VideoFrameData local = null;
            var localCallback = new LocalVideoRenderCallback((f, t) => local = f);
            localCallback.onRenderVideoFrame("me", TRTCVideoStreamType.TRTCVideoStreamTypeBig, new TRTCVideoFrame { width = 2, height = 1, data = new byte[8] });
            var first = local;
            localCallback.onRenderVideoFrame("me", TRTCVideoStreamType.TRTCVideoStreamTypeBig, new TRTCVideoFrame { width = 2, height = 1, data = new byte[8] });
            // A second frame of the same size reuses the same VideoFrameData object.
            Assert.Same(first, local);
            Assert.Equal(2, local.Width);

            RemoteVideoFrameData remote = null;
            var remoteCallback = new RemoteVideoRenderCallback((f, t) => remote = f);
            var pixels = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 };
            remoteCallback.onRenderVideoFrame("u1", TRTCVideoStreamType.TRTCVideoStreamTypeBig, new TRTCVideoFrame { width = 1, height = 2, data = pixels });
            // Changing the source array after the callback leaves the received data as it was, so
            // the remote callback copies the pixels.
            pixels[0] = 99;
            Assert.Equal("u1", remote.UserId);
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, remote.Data.Data);
            var firstRemote = remote.Data;
            remoteCallback.onRenderVideoFrame("u1", TRTCVideoStreamType.TRTCVideoStreamTypeBig, new TRTCVideoFrame { width = 2, height = 2, data = new byte[16] });
            // A frame of a new size gets a new data object, 2 x 2 x 4 = 16 bytes.
            Assert.NotSame(firstRemote, remote.Data);
            Assert.Equal(16, remote.Data.Data.Length);
        }

        [Fact]
        public void CaptureImageRowsArePaddedToFourBytes()
        {
            // Row bytes round up to a multiple of four. One 3-byte pixel gives stride 4, three
            // 4-byte pixels give 12, and the buffer is stride times height, 4 * 2 = 8.
            Assert.Equal(4, new CaptureImage(1, 2, CapturePixelFormat.Format24bppRgb).Stride);
            Assert.Equal(12, new CaptureImage(3, 2, CapturePixelFormat.Format32bppRgb).Stride);
            Assert.Equal(8, new CaptureImage(1, 2, CapturePixelFormat.Format24bppRgb).ImageBuffer.Length);
        }
    }
}

/*
 * Static helpers over the shared TRTC cloud instance that count camera, microphone and speaker
 * devices, read a device PID by index, and select the current device. Each query fetches a fresh
 * device list, reads one value from it and releases the list before returning, so no list outlives
 * a call. The private constructor means the class is used only through its static methods.
 */
using ManageLiteAV;

namespace Alsaren.miviVel.RTC
{
    public class TRTCDeviceApi
    {
        private TRTCDeviceApi() { }

        public static int GetCameraDeviceCount()
        {
            var deviceCollection = ITRTCCloud.getTRTCShareInstance().getCameraDevicesList();
            var deviceCount = (int)deviceCollection.getCount();
            // The count is copied out before the list is released, and the list is not touched
            // after release.
            deviceCollection.release();
            return deviceCount;
        }

        public static string GetCameraDevicePID(int index)
        {
            var deviceCollection = ITRTCCloud.getTRTCShareInstance().getCameraDevicesList();
            // The int index is cast to uint, so a negative index becomes a large unsigned value
            // rather than failing here.
            var deviceId = deviceCollection.getDevicePID((uint)index);
            deviceCollection.release();
            return deviceId;
        }

        public static string GetMicDevicePID(int index)
        {
            var deviceCollection = ITRTCCloud.getTRTCShareInstance().getMicDevicesList();
            var deviceId = deviceCollection.getDevicePID((uint)index);
            deviceCollection.release();
            return deviceId;
        }

        public static string GetSpeakerDevicePID(int index)
        {
            var deviceCollection = ITRTCCloud.getTRTCShareInstance().getSpeakerDevicesList();
            deviceCollection.getDevicePID((uint)index);
            var deviceId = deviceCollection.getDevicePID((uint)index);
            deviceCollection.release();
            return deviceId;
        }

        public static int GetMicDeviceCount()
        {
            var deviceCollection = ITRTCCloud.getTRTCShareInstance().getMicDevicesList();
            var deviceCount = (int)deviceCollection.getCount();
            deviceCollection.release();
            return deviceCount;
        }

        public static int GetSpeakerDeviceCount()
        {
            var deviceCollection = ITRTCCloud.getTRTCShareInstance().getSpeakerDevicesList();
            var deviceCount = (int)deviceCollection.getCount();
            deviceCollection.release();
            return deviceCount;
        }

        /// <summary>
        /// The ID is passed straight to the shared instance, with no check against the current
        /// device list.
        /// </summary>
        public static void SetCurrentCameraDevice(string deviceId)
        {
            ITRTCCloud.getTRTCShareInstance().setCurrentCameraDevice(deviceId);
        }

        public static void SetCurrentMicDevice(string deviceId)
        {
            ITRTCCloud.getTRTCShareInstance().setCurrentMicDevice(deviceId);
        }

        public static void SetCurrentSpeakerDevice(string deviceId)
        {
            ITRTCCloud.getTRTCShareInstance().setCurrentSpeakerDevice(deviceId);
        }
    }
}

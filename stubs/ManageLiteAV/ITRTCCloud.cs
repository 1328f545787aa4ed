// Stand-in for ManageLiteAV, the TRTC real-time video SDK, which no registry serves.
// The stand-in machine has two cameras, one microphone and two speakers.
namespace ManageLiteAV
{
    /// <summary>
    /// The SDK's shared instance: device lists and the current device of each kind.
    /// </summary>
    public class ITRTCCloud
    {
        private static readonly string[] _cameras = { "standin-camera-0", "standin-camera-1" };
        private static readonly string[] _mics = { "standin-mic-0" };
        private static readonly string[] _speakers = { "standin-speaker-0", "standin-speaker-1" };
        private static readonly ITRTCCloud _shareInstance = new ITRTCCloud();

        private ITRTCCloud()
        {
        }

        /// <summary>
        /// The id of the camera in use.
        /// </summary>
        public string CurrentCameraDevice { get; private set; } = _cameras[0];

        /// <summary>
        /// The id of the microphone in use.
        /// </summary>
        public string CurrentMicDevice { get; private set; } = _mics[0];

        /// <summary>
        /// The id of the speaker in use.
        /// </summary>
        public string CurrentSpeakerDevice { get; private set; } = _speakers[0];

        /// <summary>
        /// The one shared instance.
        /// </summary>
        public static ITRTCCloud getTRTCShareInstance()
        {
            return _shareInstance;
        }

        /// <summary>
        /// A snapshot of the cameras.
        /// </summary>
        public ITXDeviceCollection getCameraDevicesList() => new ITXDeviceCollection(_cameras);

        /// <summary>
        /// A snapshot of the microphones.
        /// </summary>
        public ITXDeviceCollection getMicDevicesList() => new ITXDeviceCollection(_mics);

        /// <summary>
        /// A snapshot of the speakers.
        /// </summary>
        public ITXDeviceCollection getSpeakerDevicesList() => new ITXDeviceCollection(_speakers);

        /// <summary>
        /// Uses the camera with this id; an unknown id is ignored.
        /// </summary>
        public void setCurrentCameraDevice(string deviceId)
        {
            CurrentCameraDevice = System.Array.IndexOf(_cameras, deviceId) >= 0 ? deviceId : CurrentCameraDevice;
        }

        /// <summary>
        /// Uses the microphone with this id; an unknown id is ignored.
        /// </summary>
        public void setCurrentMicDevice(string deviceId)
        {
            CurrentMicDevice = System.Array.IndexOf(_mics, deviceId) >= 0 ? deviceId : CurrentMicDevice;
        }

        /// <summary>
        /// Uses the speaker with this id; an unknown id is ignored.
        /// </summary>
        public void setCurrentSpeakerDevice(string deviceId)
        {
            CurrentSpeakerDevice = System.Array.IndexOf(_speakers, deviceId) >= 0 ? deviceId : CurrentSpeakerDevice;
        }
    }
}

// Stand-in for ManageLiteAV, the TRTC real-time video SDK, which no registry serves.
using System.Collections.Generic;

namespace ManageLiteAV
{
    /// <summary>
    /// A snapshot of one kind of device, by index.
    /// </summary>
    public class ITXDeviceCollection
    {
        private readonly IList<string> _devicePids;
        private bool _released;

        internal ITXDeviceCollection(IList<string> devicePids)
        {
            _devicePids = devicePids;
        }

        /// <summary>
        /// How many devices the snapshot holds; 0 once released.
        /// </summary>
        public uint getCount()
        {
            return _released ? 0u : (uint)_devicePids.Count;
        }

        /// <summary>
        /// The id of the device at an index, or an empty string past the end or once released.
        /// </summary>
        public string getDevicePID(uint index)
        {
            return !_released && index < _devicePids.Count ? _devicePids[(int)index] : string.Empty;
        }

        /// <summary>
        /// Frees the snapshot.
        /// </summary>
        public void release()
        {
            _released = true;
        }
    }
}

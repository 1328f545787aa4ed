// Stand-in for SharpDX.DirectSound (not served by any registry): a capture device entry with the
// members the dictation library reads.
using System;

namespace SharpDX.DirectSound
{
    /// <summary>
    /// One capture device as the device list reports it.
    /// </summary>
    public class DeviceInformation
    {
        /// <summary>
        /// The identifier a recorder opens the device by.
        /// </summary>
        public Guid DriverGuid { get; set; }

        /// <summary>
        /// The driver module name, which callers match devices by.
        /// </summary>
        public string ModuleName { get; set; }
    }
}

// Stand-in for the Recorder audio library (not served by any registry): the capture device a
// recorder opens.
using System;

namespace Recorder
{
    /// <summary>
    /// A capture device named by its driver Guid.
    /// </summary>
    public class InputDevice
    {
        /// <summary>
        /// Names the device by its driver Guid.
        /// </summary>
        public InputDevice(Guid driverGuid)
        {
        }
    }
}

// Stand-in for SharpDX.DirectSound (not served by any registry): there is no sound hardware here,
// so the device list holds one capture device, the PCM file the Recorder stand-in plays.
using System;
using System.Collections.Generic;

namespace SharpDX.DirectSound
{
    /// <summary>
    /// Lists the capture devices.
    /// </summary>
    public static class DirectSoundCapture
    {
        /// <summary>
        /// The module name of the one device (already lower case, as callers compare it lowered).
        /// </summary>
        public const string PcmFileModuleName = "pcm-file";

        /// <summary>
        /// Returns the capture devices: one, standing for the PCM file the recorder reads.
        /// </summary>
        public static List<DeviceInformation> GetDevices()
        {
            return new List<DeviceInformation>
            {
                new DeviceInformation
                {
                    DriverGuid = new Guid("5d1a6c1e-4b7f-4c1e-9a51-70636d66696c"),
                    ModuleName = PcmFileModuleName,
                },
            };
        }
    }
}

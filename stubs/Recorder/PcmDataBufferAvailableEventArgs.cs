// Stand-in for the Recorder audio library (not served by any registry): one piece of captured PCM.
using System;

namespace Recorder
{
    /// <summary>
    /// Carries a piece of captured PCM.
    /// </summary>
    public class PcmDataBufferAvailableEventArgs : EventArgs
    {
        /// <summary>
        /// Wraps the captured bytes.
        /// </summary>
        public PcmDataBufferAvailableEventArgs(byte[] pcmDataBuffer)
        {
            PcmDataBuffer = pcmDataBuffer;
        }

        /// <summary>
        /// The captured bytes.
        /// </summary>
        public byte[] PcmDataBuffer { get; }
    }
}

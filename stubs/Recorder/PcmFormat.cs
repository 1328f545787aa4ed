// Stand-in for the Recorder audio library (not served by any registry): the capture format.
namespace Recorder
{
    /// <summary>
    /// Raw PCM capture format; the default is 16 kHz, 16-bit, mono.
    /// </summary>
    public class PcmFormat
    {
        /// <summary>
        /// Samples per second.
        /// </summary>
        public int SampleRate { get; set; } = 16000;

        /// <summary>
        /// Bits per sample.
        /// </summary>
        public int BitsPerSample { get; set; } = 16;

        /// <summary>
        /// Number of channels.
        /// </summary>
        public int Channels { get; set; } = 1;

        /// <summary>
        /// Bytes of audio per second of capture.
        /// </summary>
        public int BytesPerSecond => SampleRate * Channels * BitsPerSample / 8;
    }
}

/*
 * Frame position in a stream; None and first both equal zero.
 */
namespace Alsaren.miviVel.XunFeiAudio.InteligentAudioTranslation
{
    public enum AudioStatus
    {
        None = 0,
        SCY_AUDIO_SAMPLE_FIRST = 0,
        SCY_AUDIO_SAMPLE_CONTINUE,
        SCY_AUDIO_SAMPLE_LAST
    }
}

/*
 * Player states that split pause and play into manual and automatic.
 */
namespace DicomDisplayPlugin.Common.Interfaces
{
    public enum ThirdDicomCinePlayerState
    {
        ManualPause,
        ManualPlay,
        AutoPause,
        AutoPlay
    }
}

namespace Alsaren.Models.Base.Modes
{
    /// <summary>
    /// The Doppler spectrum (time-motion) mode.
    /// </summary>
    public interface IDopplerTimeMotion : IMode
    {
    }
}

namespace Alsaren.Models.Base.Visuals
{
    /// <summary>
    /// The ECG trace drawn in an ECG area.
    /// </summary>
    public interface IECGTraceAdorner : IAdorner
    {
    }
}

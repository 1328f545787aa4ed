namespace Alsaren.Models.Base.Visuals
{
    /// <summary>
    /// A replayed image that draws its own adorners and may forbid measuring.
    /// </summary>
    public interface ISpecialReplayVisual : IVisual
    {
        /// <summary>True when measurements may be made on it.</summary>
        bool AllowMeasure { get; }
    }
}

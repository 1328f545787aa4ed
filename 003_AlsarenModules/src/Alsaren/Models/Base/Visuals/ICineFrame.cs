namespace Alsaren.Models.Base.Visuals
{
    /// <summary>
    /// One frame of a cine loop.
    /// </summary>
    public interface ICineFrame
    {
        /// <summary>When the frame was taken.</summary>
        double Timestamp { get; }
    }
}

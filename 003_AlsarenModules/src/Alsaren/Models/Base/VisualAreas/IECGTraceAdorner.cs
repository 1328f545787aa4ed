using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base.VisualAreas
{
    /// <summary>
    /// The ECG trace drawn in an ECG area.
    /// </summary>
    public interface IECGTraceAdorner : IAdorner
    {
        /// <summary>True while the trace is shown.</summary>
        bool IsVisible { get; }

        /// <summary>The heart rate measured on the trace, in beats per minute.</summary>
        double HeartRate { get; }
    }
}

using Alsaren.Models.Adorners.DopplerTraces;

namespace Alsaren.Models.Base.Functions
{
    /// <summary>
    /// The scanner's automatic Doppler tracing.
    /// </summary>
    public interface IDopplerTraceFunction
    {
        /// <summary>Traces the spectrum on the <paramref name="direction"/> side and writes the result into <paramref name="geometry"/>.</summary>
        void GetTraceLine(ASEOrientation direction, IDopplerTraceGeometry geometry);
    }
}

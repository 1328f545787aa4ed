using System;
using Alsaren.Models.Adorners.DopplerTraces;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base.Functions
{
    /// <summary>
    /// The scanner's automatic Doppler tracing.
    /// </summary>
    public interface IDopplerTraceFunction : IFunction
    {
        /// <summary>True while automatic tracing is on.</summary>
        bool IsDopplerTraceEnable { get; }

        /// <summary>Raised when tracing is switched on or off.</summary>
        event EventHandler StateChanged;

        /// <summary>The live automatic trace, or null.</summary>
        IDopplerTraceGeometry GetDopplerTrace();

        /// <summary>Traces the spectrum on the <paramref name="direction"/> side and writes the result into <paramref name="geometry"/>.</summary>
        void GetTraceLine(ASEOrientation direction, IDopplerTraceGeometry geometry);
    }
}

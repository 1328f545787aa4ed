using System.Collections.Generic;
using System.Windows;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Models.Base.Functions
{
    /// <summary>
    /// A traced Doppler spectrum: its maximum and mean lines and the heart cycles found on it.
    /// </summary>
    public interface IDopplerTraceGeometry
    {
        /// <summary>The maximum-velocity line.</summary>
        IReadableList<Point> MaxTraceLine { get; }

        /// <summary>The mean-velocity line.</summary>
        IReadableList<Point> MeanTraceLine { get; }

        /// <summary>The heart cycles found.</summary>
        IReadableList<CardiacCycle> CardiacCycles { get; }

        /// <summary>How many cycles the measurement averages.</summary>
        int AvgHeartCycle { get; }

        /// <summary>Replaces the traced lines and the indices of systole starts and peaks.</summary>
        void Update(List<Point> maxTraceLine, List<Point> meanTraceLine, List<int> systoleStartsIndex, List<int> systolePeaksIndex);
    }
}

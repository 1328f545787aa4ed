using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.Functions;

namespace Alsaren.Models.Adorners.DopplerTraces
{
    /// <summary>
    /// A traced Doppler spectrum; <see cref="Update"/> takes the lines and finds the heart cycles from the systole starts and peaks.
    /// </summary>
    public class DopplerTraceGeometry : IDopplerTraceGeometry
    {
        /// <summary>The maximum-velocity line.</summary>
        public IReadableList<Point> MaxTraceLine { get; private set; } = new NotificationList<Point>();

        /// <summary>The mean-velocity line.</summary>
        public IReadableList<Point> MeanTraceLine { get; private set; } = new NotificationList<Point>();

        /// <summary>The heart cycles found.</summary>
        public IReadableList<CardiacCycle> CardiacCycles { get; private set; } = new NotificationList<CardiacCycle>();

        /// <summary>How many cycles the measurement averages.</summary>
        public int AvgHeartCycle { get; set; }

        /// <summary>Takes the lines; a cycle runs from one systole start to the next, with its peak at the given index and its smallest absolute velocity on the maximum line.</summary>
        public void Update(List<Point> maxTraceLine, List<Point> meanTraceLine, List<int> systoleStartsIndex, List<int> systolePeaksIndex)
        {
            MaxTraceLine = maxTraceLine ?? new List<Point>();
            MeanTraceLine = meanTraceLine ?? new List<Point>();
            CardiacCycles = new List<CardiacCycle>();
            if (systoleStartsIndex == null || systolePeaksIndex == null)
            {
                return;
            }
            for (var i = 0; i + 1 < systoleStartsIndex.Count && i < systolePeaksIndex.Count; i++)
            {
                int start = systoleStartsIndex[i], end = systoleStartsIndex[i + 1];
                if (start < 0 || end >= max.Count || start >= end)
                {
                    continue;
                }
                var cycle = max.Skip(start).Take(end - start + 1).ToList();
                var minimum = cycle.OrderBy(p => System.Math.Abs(p.Y)).First();
                cycles.Add(new CardiacCycle(i, max[start], max[systolePeaksIndex[i]], minimum, max[end]));
            }
        }
    }
}

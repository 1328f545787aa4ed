using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.Functions;

namespace Alsaren.Models.Adorners.DopplerTraces
{
    /// <summary>
    /// A traced Doppler spectrum: its maximum and mean lines and its heart cycles.
    /// <see cref="Update"/> takes new lines and finds the cycles from the systole starts and peaks.
    /// </summary>
    public class DopplerTraceGeometry : IDopplerTraceGeometry
    {
        /// <summary>An empty trace.</summary>
        public DopplerTraceGeometry()
        {
            MaxTraceLine = new NotificationList<Point>();
            MeanTraceLine = new NotificationList<Point>();
            CardiacCycles = new NotificationList<CardiacCycle>();
        }

        /// <summary>A trace of <paramref name="traceType"/> with its outer (maximum) and inner (mean) lines and its cycles.</summary>
        public DopplerTraceGeometry(ASEType traceType, int avgHeartCycle, List<Point> outerWave, List<Point> innerWave, List<CardiacCycle> cardiacCycles, bool isAutoTrace)
        {
            TraceType = traceType;
            AvgHeartCycle = avgHeartCycle;
            IsAutoTrace = isAutoTrace;
            MaxTraceLine = new NotificationList<Point>(outerWave ?? new List<Point>());
            MeanTraceLine = new NotificationList<Point>(innerWave ?? new List<Point>());
            CardiacCycles = new NotificationList<CardiacCycle>(cardiacCycles ?? new List<CardiacCycle>());
        }

        /// <summary>How the trace was drawn.</summary>
        public ASEType TraceType { get; private set; }

        /// <summary>True when the scanner traced it.</summary>
        public bool IsAutoTrace { get; private set; }

        /// <summary>The maximum-velocity line.</summary>
        public IReadableList<Point> MaxTraceLine { get; private set; }

        /// <summary>The mean-velocity line.</summary>
        public IReadableList<Point> MeanTraceLine { get; private set; }

        /// <summary>The heart cycles found.</summary>
        public IReadableList<CardiacCycle> CardiacCycles { get; private set; }

        /// <summary>How many cycles the measurement averages.</summary>
        public int AvgHeartCycle { get; set; }

        /// <summary>
        /// Takes the lines; a cycle runs from one systole start to the next, with its peak at the
        /// given index and its smallest absolute velocity on the maximum line.
        /// </summary>
        public void Update(List<Point> maxTraceLine, List<Point> meanTraceLine, List<int> systoleStartsIndex, List<int> systolePeaksIndex)
        {
            var max = maxTraceLine ?? new List<Point>();
            var cycles = new NotificationList<CardiacCycle>();
            MaxTraceLine = new NotificationList<Point>(max);
            MeanTraceLine = new NotificationList<Point>(meanTraceLine ?? new List<Point>());
            CardiacCycles = cycles;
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
                var minimum = max.Skip(start).Take(end - start + 1).OrderBy(p => System.Math.Abs(p.Y)).First();
                cycles.Add(new CardiacCycle(max[start], max[end], max[systolePeaksIndex[i]], minimum, i));
            }
        }
    }
}

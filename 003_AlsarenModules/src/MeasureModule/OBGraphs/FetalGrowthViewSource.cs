/*
 * Holds the point lists for the Max, Mean and Min curves of a growth graph. A producer sets each
 * list with UpdateGraphLinePoints and a view reads it back with GetLinePoints.
 */
namespace Alsaren.Modules.MeasureModule.OBGraphs
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Windows;

    public class FetalGrowthViewSource
    {
        public enum ValueSpec
        {
            Max = 0,
            Mean,
            Min,
        }

        private readonly Dictionary<ValueSpec, List<Point>> _lines;

        public FetalGrowthViewSource()
        {
            this._lines = new Dictionary<ValueSpec, List<Point>>();
        }

        public void UpdateGraphLinePoints(ValueSpec line, List<Point> points)
        {
            this._lines[line] = points;
        }

        public IEnumerable<Point> GetLinePoints(ValueSpec line)
        {
            // A curve that was never set makes the indexer throw KeyNotFoundException, while a
            // null list stored for it yields an empty sequence.
            IEnumerable<Point> points = this._lines[line];
            return points ?? Enumerable.Empty<Point>();
        }
    }
}

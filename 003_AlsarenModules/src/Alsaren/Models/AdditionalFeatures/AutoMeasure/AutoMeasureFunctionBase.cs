/*
 * Supplies the shared pipeline for auto-measure functions. Calculate calls OnCalculate, which asks
 * the subclass to encode the placement as a double array. That array goes to the host area's
 * original visual through IProcessManager.ComputeParameter, and the subclass then turns the native
 * result into an AutoMeasureResult. ArrayReader and ParserData give subclasses a sequential reader
 * and a generic double-array decoder. GetViewportHeightInMeter supplies the scale value that
 * subclasses place first in their arrays.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Models.SpecificImpl.PhysicalCoordinates;
using Alsaren.Modules.MeasureModule.Results;
using System.Globalization;
using System.Windows.Threading;
using System.Timers;

namespace Alsaren.Models.AdditionalFeatures.AutoMeasure
{
    public abstract class AutoMeasureFunctionBase<P> : FunctionBase where P : IAutoMeasurePlacement
    {

        protected static readonly int NeedDump;

        private readonly IVisual _visual;

        /// <summary>
        /// Sequential cursor over a result array. Read() returns the next item and moves on, so
        /// reading past the end throws IndexOutOfRangeException, which the parsers' catch blocks
        /// turn into an empty or null result. Read(int) does not move the cursor.
        /// </summary>
        protected class ArrayReader<T>
        {
            private readonly T[] _values;
            private int _index;

            public ArrayReader(T[] values)
            {
                _values = values;
                _index = 0;
            }

            public T Read()
            {
                return _values[_index++];
            }

            public T Read(int index)
            {
                return _values[index];
            }

            /// <summary>
            /// True while the cursor still points at an unread item of a non-empty array.
            /// </summary>
            public bool Valid
            {
                get { return _values.Length != 0 && _index >= 0 && _index < _values.Length; }
            }
        }

        protected AutoMeasureFunctionBase(IVisual visual, string name)
        {
            if (visual == null)
            {
                throw new ArgumentNullException("visual");
            }
            _visual = visual;
            Name = name;
        }

        public AutoMeasureResult Calculate(P placement)
        {
            return OnCalculate(placement);
        }

        /// <summary>
        /// Returns null when the placement cannot be encoded or the compute step yields nothing.
        /// HostArea is dereferenced only after TryParsePlacement succeeds, and each shown override
        /// checks it for null first.
        /// </summary>
        protected virtual AutoMeasureResult OnCalculate(P placement)
        {
            double[] np;
            Rect roi;
            if (TryParsePlacement(placement, out roi, out np))
            {
                object nativeResults;
                if (TryCompute(placement.HostArea.OriginalVisual, placement.Calculator, np, out nativeResults))
                {
                    return ParseResult(nativeResults, roi, placement.HostArea.ViewPort);
                }
            }
            return null;
        }

        protected abstract bool TryParsePlacement(P placement, out Rect roi, out double[] nativePlacement);
        protected abstract AutoMeasureResult ParseResult(object nativeResults, Rect roi, IViewPort viewPort);

        /// <summary>
        /// Fails without throwing when the visual is not an IProcessManager, when ComputeParameter
        /// throws, or when it returns null.
        /// </summary>
        private bool TryCompute(IVisual visual, RecordParams calculator, double[] placement, out object nativeResults)
        {
            nativeResults = null;
            var nativeVisual = visual as IProcessManager;
            if (nativeVisual != null)
            {
                try
                {
                    nativeResults = nativeVisual.ComputeParameter(calculator, placement);
                }
                catch (System.Exception ex)
                {
                    nativeResults = null;
                    Logger.WriteLineError("Failed compute AutoIMT! ex:{0}", ex);
                }
            }
            return nativeResults != null;
        }

        /// <summary>
        /// Format: a value count, then that many values named by their countdown position. Next
        /// comes a geometry count; each geometry has a point count, a geometry type as an int, and
        /// x,y pairs mapped through viewPort.Convert when a viewport is given. For example, [2, 5,
        /// 7, 1, 2, 0, x1, y1, x2, y2] gives values "2"=5 and "1"=7 and one Trace with two points.
        /// </summary>
        protected static AutoMeasureResult ParserData(double[] nativeResults, IViewPort viewPort = null)
        {
            List<FloatValue> values = new List<FloatValue>();
            List<AutoMeasureGeometry> geometrys = new List<AutoMeasureGeometry>();
            try
            {
                ArrayReader<double> reader = new ArrayReader<double>(nativeResults);
                int num;
                for (num = (int)reader.Read(); num > 0; --num)
                {
                    string name = num.ToString(CultureInfo.InvariantCulture);
                    values.Add(new FloatValue(name) { Value = (float)reader.Read() });
                }
                for (num = (int)reader.Read(); num > 0; --num)
                {
                    int pointCount = (int)reader.Read();
                    AutoMeasureGeometryType geometryType = (AutoMeasureGeometryType)(int)reader.Read();
                    List<Point> points = new List<Point>();
                    for (; pointCount > 0; --pointCount)
                    {
                        double x = reader.Read();
                        double y = reader.Read();
                        Point p = new Point(x, y);
                        if (viewPort != null)
                        {
                            p = viewPort.Convert(p);
                        }
                        points.Add(p);
                    }

                    geometrys.Add(new AutoMeasureGeometry(geometryType, points));
                }
            }
            catch (System.Exception e)
            {
                geometrys.Clear();
                values.Clear();
                Logger.WriteLineError("Failded parse auto measure results!ex:{0}", e);
            }
            return new AutoMeasureResult(geometrys, values);
        }

        protected float GetViewportHeightInMeter(TissueViewPort viewPort)
        {
            if (viewPort != null)
            {
                Point p1 = viewPort.Convert(new Point(0, 0));
                Point p2 = viewPort.Convert(new Point(0, 1));
                // Measures how far one native unit of Y spans after Convert, divided by 100; for
                // example, converted Y values 2.0 and 2.5 give 0.005. A null viewport, as when the
                // caller's cast to TissueViewPort fails, gives 0.
                return (float)(Math.Abs(p1.Y - p2.Y) / 100.0);
            }
            return 0f;
        }
    }
}

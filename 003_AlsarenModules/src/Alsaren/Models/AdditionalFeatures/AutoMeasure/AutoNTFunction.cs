/*
 * Runs the automatic NT measurement. The two placed corners become a 6-element array for the
 * native computation. The DVector3D result is read into two traces, a max/min marker trace,
 * thickness statistics and a distance. Unlike AutoIMTFunction, there is only one section, and any
 * failure, empty trace or failed statistics returns null instead of an empty result.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Utilities;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Models.SpecificImpl.PhysicalCoordinates;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.Results;
using System.Diagnostics;
using System.Timers;
using static Alsaren.Modules.MeasureModule.Primitives.ImtNt.AutoIMT;

namespace Alsaren.Models.AdditionalFeatures.AutoMeasure
{
    public class AutoNTFunction : AutoMeasureFunctionBase<AutoMeasurePlacement>
    {
        public const string Id = "AutoNTFunction";
        public AutoNTFunction(IVisual visual)
            : base(visual, Id)
        {
        }

        protected override bool TryParsePlacement(AutoMeasurePlacement placement, out Rect roi, out double[] nativePlacement)
        {
            bool ret = false;
            nativePlacement = null;
            roi = Rect.Empty;
            try
            {
                // Needs a host area and two points. roi becomes their bounding box, whatever order
                // the points were placed in.
                if (placement != null && placement.HostArea != null && placement.Points.Count >= 2)
                {
                    IViewPort viewPort = placement.HostArea.ViewPort;
                    roi = new Rect(placement.Points[0], placement.Points[1]);
                    Point devicePoint1 = viewPort.ConvertBack(placement.Points[0]);
                    Point devicePoint2 = viewPort.ConvertBack(placement.Points[1]);
                    // Layout: [0] viewport height (0 when the viewport is not a TissueViewPort),
                    // [1] 0, [2..5] min X, min Y, max X, max Y of the ConvertBack corners. It
                    // matches AutoIMTFunction without the search height and the Both flag.
                    nativePlacement = new double[6];
                    nativePlacement[0] = GetViewportHeightInMeter(viewPort as TissueViewPort);
                    nativePlacement[1] = 0;
                    nativePlacement[2] = Math.Min(devicePoint1.X, devicePoint2.X);
                    nativePlacement[3] = Math.Min(devicePoint1.Y, devicePoint2.Y);
                    nativePlacement[4] = Math.Max(devicePoint1.X, devicePoint2.X);
                    nativePlacement[5] = Math.Max(devicePoint1.Y, devicePoint2.Y);
                    ret = true;
                }
            }
            catch (System.Exception e)
            {
                Logger.WriteLineError("Failed parse AutoIMT placement!ex:{0}", e);
                ret = false;
                nativePlacement = null;
            }
            return ret;
        }

        protected override AutoMeasureResult ParseResult(object nativeResults, Rect roi, IViewPort viewPort)
        {
            // A null or non-DVector3D[] result makes the first Read throw, and the catch turns
            // that into a null return.
            DVector3D[] natives = nativeResults as DVector3D[];
            List<AutoMeasureGeometry> geometrys = new List<AutoMeasureGeometry>();
            List<FloatValue> values = new List<FloatValue>();
            try
            {
                ArrayReader<DVector3D> reader = new ArrayReader<DVector3D>(natives);
                // The result starts with a counter vector (X trace count, Z success rate). Next
                // comes a vector holding the trace indexes of the max and min markers and the
                // distance, followed by one vector per trace.
                DVector3D counter = reader.Read();
                int traceCount = (int)counter.X;
                float rate = (float)counter.Z;
                DVector3D j = reader.Read();
                int maxIndex = (int)j.X;
                int minIndex = (int)j.Y;
                float distance = (float)j.Z;
                // Traces are spaced evenly across the roi. They start from the left edge, or from
                // the right edge moving left when flipped horizontally; for example, width 60 with
                // 3 traces gives a 20-unit step.
                double xOffset = roi.Width / traceCount;
                double curOffset = roi.X;
                if (viewPort.IsFlipHorizontal)
                {
                    xOffset = -xOffset;
                    curOffset = roi.X + roi.Width;
                }
                List<Point> ants = new List<Point>();
                List<Point> posts = new List<Point>();
                List<float> thicknesses = new List<float>();
                List<Point> maxMins = new List<Point>();
                for (int traceIndex = 0; traceIndex < traceCount; ++traceIndex)
                {
                    DVector3D v3 = reader.Read();
                    Point antDevicePoint = new Point(0, v3.X);
                    // A Y of -1 (within 1e-6) means no point for that trace. A marker is taken
                    // only from a valid point, so maxMins can hold zero, one or two points.
                    if (!NumericTools.AlmostEquals(antDevicePoint.Y, -1, 0.000001))
                    {
                        Point p = new Point(curOffset, viewPort.Convert(antDevicePoint).Y);
                        ants.Add(p);
                        // The anterior point at maxIndex and the posterior point at minIndex form
                        // the third trace.
                        if (traceIndex == maxIndex)
                        {
                            maxMins.Add(p);
                        }
                    }
                    Point postDevicePoint = new Point(0, v3.Y);
                    if (!NumericTools.AlmostEquals(postDevicePoint.Y, -1, 0.000001))
                    {
                        Point p2 = new Point(curOffset, viewPort.Convert(postDevicePoint).Y);
                        posts.Add(p2);
                        if (traceIndex == minIndex)
                        {
                            maxMins.Add(p2);
                        }
                    }
                    // Negative thickness values are excluded from the statistics.
                    if (v3.Z >= 0)
                    {
                        thicknesses.Add((float)(v3.Z));
                    }
                    curOffset += xOffset;
                }

                //CalculateThickness
                float maxThickness, minThickness, avgThickness, sdThickness;
                // With no anterior points or failed statistics, no result is built and the method
                // falls through to return null.
                if (ants.Count > 0 && GeneralFormulas.StatisticsThickness(thicknesses, out maxThickness, out minThickness, out avgThickness, out sdThickness))
                {
                    geometrys.Add(new AutoMeasureGeometry(AutoMeasureGeometryType.Trace, ants));
                    geometrys.Add(new AutoMeasureGeometry(AutoMeasureGeometryType.Trace, posts));
                    geometrys.Add(new AutoMeasureGeometry(AutoMeasureGeometryType.Trace, maxMins));
                    values.Add(new FloatValue(AutoIMTCal.MaxKey) { Value = maxThickness, Unit = Unit.Millimeter });
                    values.Add(new FloatValue(AutoIMTCal.MinKey) { Value = minThickness, Unit = Unit.Millimeter });
                    values.Add(new FloatValue(AutoIMTCal.AverageKey) { Value = avgThickness, Unit = Unit.Millimeter });
                    values.Add(new FloatValue(AutoIMTCal.SDKey) { Value = sdThickness, Unit = Unit.Percent });
                    // Successful points is the trace count times the rate, truncated to int; for
                    // example, 50 traces at 0.8 gives 40.
                    values.Add(new FloatValue(AutoIMTCal.SuccessfulPointsKey) { Value = (int)(traceCount * rate), Unit = Unit.Percent });
                    values.Add(new FloatValue("Distance") { Value = distance, Unit = Unit.Millimeter });
                    return new AutoMeasureResult(geometrys, values);
                }
            }
            catch (System.Exception e)
            {
                geometrys.Clear();
                values.Clear();
                Logger.WriteLineError("Failded parse auto nt results!ex:{0}", e);
            }
            return null;
        }
    }
}

/*
 * Runs the automatic IMT measurement. The user's two corner points and IMT type are packed into an
 * 8-element array for the native computation. The returned DVector3D array is read back into
 * anterior and posterior traces plus thickness statistics. The result may hold one or more
 * sections; when there are several, the first gets an "Ant." key prefix and the rest get "Post.".
 * A section whose statistics fail adds nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Utilities;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Models.SpecificImpl.PhysicalCoordinates;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.Results;
using System.Globalization;
using System.Diagnostics;
using System.Timers;
using static Alsaren.Modules.MeasureModule.Primitives.ImtNt.AutoIMT;

namespace Alsaren.Models.AdditionalFeatures.AutoMeasure
{
    public class AutoIMTFunction : AutoMeasureFunctionBase<AutoIMTPlacement>
    {
        public const string Id = "AutoIMTFunction";
        /// <summary>
        /// Signed search height per IMT type, placed in nativePlacement[2]. IMTType.Invalid has no
        /// entry, so an Invalid placement throws KeyNotFoundException, which is caught and makes
        /// TryParsePlacement return false.
        /// </summary>
        private readonly Dictionary<IMTType, double> SearchHeights =
            new Dictionary<IMTType, double>()
            {
                {IMTType.Ant, -0.0051},
                {IMTType.Post, 0.0051},
                {IMTType.Both, 0.0051}
            };

        public AutoIMTFunction(IVisual visual)
            : base(visual, Id)
        {

        }

        protected override bool TryParsePlacement(AutoIMTPlacement placement, out Rect roi, out double[] nativePlacement)
        {
            bool ret = false;
            nativePlacement = null;
            roi = Rect.Empty;
            try
            {
                if (placement != null && placement.HostArea != null && placement.Points.Count >= 2)
                {
                    IViewPort viewPort = placement.HostArea.ViewPort;
                    double searchHeight = SearchHeights[placement.ImtType];
                    // A Rect built from two points is their bounding box, so roi is valid
                    // whichever corner was placed first. ParseIMT later uses it for the trace
                    // x-spacing.
                    roi = new Rect(placement.Points[0], placement.Points[1]);
                    Point devicePoint1 = viewPort.ConvertBack(placement.Points[0]);
                    Point devicePoint2 = viewPort.ConvertBack(placement.Points[1]);
                    // Layout: [0] viewport height, [1] 0, [2] search height, [3..6] min X, min Y,
                    // max X, max Y of the converted corners, [7] 1 only for IMTType.Both.
                    nativePlacement = new double[8];
                    nativePlacement[0] = GetViewportHeightInMeter(viewPort as TissueViewPort);
                    nativePlacement[1] = 0;
                    // The search height is negated when the viewport is flipped vertically, so Ant
                    // sends 0.0051 instead of -0.0051.
                    nativePlacement[2] = (viewPort.IsFlipVertical ? -1 : 1) * searchHeight;
                    nativePlacement[3] = Math.Min(devicePoint1.X, devicePoint2.X);
                    nativePlacement[4] = Math.Min(devicePoint1.Y, devicePoint2.Y);
                    nativePlacement[5] = Math.Max(devicePoint1.X, devicePoint2.X);
                    nativePlacement[6] = Math.Max(devicePoint1.Y, devicePoint2.Y);
                    nativePlacement[7] = (placement.ImtType == IMTType.Both) ? 1 : 0;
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
            List<AutoMeasureGeometry> geometrys = new List<AutoMeasureGeometry>();
            List<FloatValue> values = new List<FloatValue>();
            try
            {
                // A non-DVector3D[] or empty result yields an empty AutoMeasureResult rather than
                // null, unlike AutoNTFunction.
                DVector3D[] natives = nativeResults as DVector3D[];
                if (natives != null && natives.Length > 0)
                {
                    ArrayReader<DVector3D> reader = new ArrayReader<DVector3D>(natives);
                    // The first vector's X is the section count. num counts down, so with num2 = 2
                    // the first section read gets "Ant." and the second gets "Post.". A single
                    // section gets no prefix.
                    int num = (int)reader.Read().X;
                    int num2 = num;
                    for (; num > 0; --num)
                    {
                        string prefix = string.Empty;
                        if (num2 > 1)
                        {
                            prefix = num == num2 ? "Ant." : "Post.";
                        }
                        ParseIMT(prefix, reader, roi, viewPort, geometrys, values);
                    }
                }
            }
            catch (System.Exception e)
            {
                geometrys.Clear();
                values.Clear();
                Logger.WriteLineError("Failded parse auto IMT results!ex:{0}", e);
            }
            return new AutoMeasureResult(geometrys, values);
        }

        /// <summary>
        /// A section is a counter vector (X trace count, Z success rate) followed by one vector per
        /// trace. All of them are read before deciding whether to add output, so the next section
        /// starts at the right position even when this one adds nothing.
        /// </summary>
        private void ParseIMT(string prefix, ArrayReader<DVector3D> reader, Rect roi, IViewPort viewPort, List<AutoMeasureGeometry> geometrys, List<FloatValue> values)
        {
            DVector3D counter = reader.Read();
            int traceCounts = (int)counter.X;
            double successfulrate = counter.Z;
            // Traces are spaced evenly across the roi. With roi.X = 10, width 100 and 4 traces, x
            // runs 10, 35, 60, 85, or 110, 85, 60, 35 when the view is flipped horizontally.
            double xOffset = roi.Width / traceCounts;
            double curOffset = roi.X;
            if (viewPort.IsFlipHorizontal)
            {
                xOffset = -xOffset;
                curOffset = roi.X + roi.Width;
            }
            List<Point> ants = new List<Point>();
            List<Point> posts = new List<Point>();
            List<float> thicknesses = new List<float>();
            for (int traceIndex = 0; traceIndex < traceCounts; ++traceIndex)
            {
                DVector3D v3 = reader.Read();
                Point antDevicePoint = new Point(0, v3.X);
                // A Y of -1 (within 1e-6) marks a trace with no wall point. The point is skipped,
                // but curOffset still advances, so later points keep their own x.
                if (!NumericTools.AlmostEquals(antDevicePoint.Y, -1, 0.000001))
                {
                    ants.Add(new Point(curOffset, viewPort.Convert(antDevicePoint).Y));
                }
                Point postDevicePoint = new Point(0, v3.Y);
                if (!NumericTools.AlmostEquals(postDevicePoint.Y, -1, 0.000001))
                {
                    posts.Add(new Point(curOffset, viewPort.Convert(postDevicePoint).Y));
                }
                // Negative thickness values are left out of the statistics.
                if (v3.Z >= 0)
                {
                    thicknesses.Add((float)(v3.Z));
                }
                curOffset += xOffset;
            }

            //CalculateThickness
            float maxThickness, minThickness, avgThickness, sdThickness;
            if (ants.Count > 0 && GeneralFormulas.StatisticsThickness(thicknesses, out maxThickness, out minThickness, out avgThickness, out sdThickness))
            {
                geometrys.Add(new AutoMeasureGeometry(AutoMeasureGeometryType.Trace, ants));
                geometrys.Add(new AutoMeasureGeometry(AutoMeasureGeometryType.Trace, posts));
                values.Add(new FloatValue(string.Format(CultureInfo.InvariantCulture, "{0}{1}", prefix, AutoIMTCal.MaxKey)) { Value = maxThickness, Unit = Unit.Millimeter });
                values.Add(new FloatValue(string.Format(CultureInfo.InvariantCulture, "{0}{1}", prefix, AutoIMTCal.MinKey)) { Value = minThickness, Unit = Unit.Millimeter });
                values.Add(new FloatValue(string.Format(CultureInfo.InvariantCulture, "{0}{1}", prefix, AutoIMTCal.AverageKey)) { Value = avgThickness, Unit = Unit.Millimeter });
                values.Add(new FloatValue(string.Format(CultureInfo.InvariantCulture, "{0}{1}", prefix, AutoIMTCal.SDKey)) { Value = sdThickness, Unit = Unit.Percent });
                // Successful points is the trace count times the rate, truncated to int; for
                // example, 40 traces at 0.9 gives 36.
                values.Add(new FloatValue(string.Format(CultureInfo.InvariantCulture, "{0}{1}", prefix, AutoIMTCal.SuccessfulPointsKey)) { Value = (int)(traceCounts * successfulrate), Unit = Unit.Percent });
            } 
        }
    }
}

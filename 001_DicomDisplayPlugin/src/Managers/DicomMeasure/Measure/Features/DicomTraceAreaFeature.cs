/*
 * Measures the area of a freehand trace. The traced points are scaled by the X and Y pixel
 * spacing, the enclosed area is summed as a fan of triangles from the first point, and the result
 * is rounded to the manager's MathRoundDecimals. The trace base recomputes ResultValue through
 * GetResultValueFromPoints on each change while the collection holds at least two points.
 * ReResultValue reruns the calculation with the current spacing and unit before reporting the unit
 * text.
 */
using DicomDisplayPlugin.Common.Utilities;
using DicomDisplayPlugin.Managers.DicomMeasure.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

namespace DicomDisplayPlugin.Managers.DicomMeasure.Measure.Features
{
    /// <summary>
    /// Area enclosed by a freehand trace; the result is in cm² when the StandardLine unit is cm,
    /// in mm² otherwise.
    /// </summary>
    public class DicomTraceAreaFeature : DicomTraceFeature
    {
        private readonly IDicomMeasureManager _dicomMeasureManager;

        public override string Unit => UtilityHelper.GetDescription(_dicomMeasureManager.StandardLine.MearsureUnit == MearsureUnit.cm ? MearsureUnit.cm2 : MearsureUnit.mm2);

        public override string BriefName => "Area";

        public DicomTraceAreaFeature()
        {
            IsClosed = true;
            _dicomMeasureManager = Manager.AppManager.Instance.GetManager<IDicomMeasureManager>();
        }
        public DicomTraceAreaFeature(MeasureDicomPoint startPoint, MeasureDicomPoint endPoint) : base(startPoint, endPoint)
        {
            IsClosed = true;
            _dicomMeasureManager = Manager.AppManager.Instance.GetManager<IDicomMeasureManager>();
        }

        /// <summary>
        /// Unlike the perimeter clone, IsClosed is not copied; the parameterless constructor sets
        /// it to true. InnerPoints is copied into a new collection.
        /// </summary>
        protected override IDicomItemFeature InClone()
        {
            return new DicomTraceAreaFeature
            {
                Id = Id,
                InnerPoints = new ObservableCollection<MeasureDicomPoint>(InnerPoints),
                Annotation = Annotation
            };
        }

        /// <summary>
        /// 当标尺更改时重新计算结果
        /// </summary>
        public override void ReResultValue()
        {
            // The value event goes out before the unit event, and both already reflect the current
            // StandardLine.
            this.ResultValue = GetPhysicalAreaByPixel(InnerPoints.ToList());
            OnResultsUnitChanged(Unit);
        }

        protected override double GetResultValueFromPoints(List<MeasureDicomPoint> points)
        {
            return GetPhysicalAreaByPixel(points);
        }

        /// <summary>
        /// 根据Pixel Value 得到实际面积
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        private double GetPhysicalAreaByPixel(List<MeasureDicomPoint> points)
        {
            StandardLine standardLine = _dicomMeasureManager.StandardLine;
            double unitMeasure = 1;
            if (standardLine.MearsureUnit == MearsureUnit.cm)
            {
                // Area scales with the square of the length factor, so 100 mm² becomes 1 cm².
                unitMeasure /= 10 * 10;
            }
            return Math.Round(GetPhysicalAreaValue(points) * unitMeasure, _dicomMeasureManager.DicomFeaturesManager.MathRoundDecimals);
        }

        /// <summary>
        /// 得到X物理坐标
        /// </summary>
        /// <param name="pixelvalue"></param>
        /// <returns></returns>
        private double GetPhysicalXValue(double pixelvalue)
        {
            // The spacing is read on every call, so a change to StandardLine affects the next
            // computation.
            return _dicomMeasureManager.StandardLine.CurrentPixelSpacing.PhysicalDeltaX * pixelvalue;
        }

        /// <summary>
        /// 得到Y物理坐标
        /// </summary>
        /// <param name="pixelvalue"></param>
        /// <returns></returns>
        private double GetPhysicalYValue(double pixelvalue)
        {
            return _dicomMeasureManager.StandardLine.CurrentPixelSpacing.PhysicalDeltaY * pixelvalue;
        }

        /// <summary>
        /// 计算面积的PixelValue
        /// </summary>
        /// <param name="points">传入的点集</param>
        /// <returns></returns>
        private double GetPhysicalAreaValue(List<MeasureDicomPoint> points)
        {
            // Fewer than three points leave the loop below empty, so one or two points also give
            // 0.
            if (points == null || points.Count <= 0)
            {
                return 0;
            }
            double area = 0;

            //先确定多边形的第一个点，其余的点依次计算面积相加
            double x1 = GetPhysicalXValue(points[0].X),
                y1 = GetPhysicalYValue(points[0].Y);
            // Each pass adds twice the signed area of the triangle formed by the first point and
            // points i and i+1. The sum is the shoelace formula for the whole polygon, which is
            // treated as closed. For example, the square (0,0), (10,0), (10,10), (0,10) with
            // spacing 1 gives two triangles of 100 each, so the area is 200 / 2 = 100.
            for (int i = 1; i < points.Count - 1; i++)
            {
                double x2 = GetPhysicalXValue(points[i].X),
                   y2 = GetPhysicalYValue(points[i].Y);
                double x3 = GetPhysicalXValue(points[i + 1].X),
                  y3 = GetPhysicalYValue(points[i + 1].Y);
                area += x1 * y2 - y1 * x2 + y1 * x3 - x1 * y3 + x2 * y3 - x3 * y2;
            }
            // Abs makes the result the same whichever direction the trace was drawn.
            return Math.Abs(-area / 2);
        }


    }
}

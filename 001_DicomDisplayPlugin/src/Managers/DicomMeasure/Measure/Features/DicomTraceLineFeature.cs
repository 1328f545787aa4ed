/*
 * Measures the perimeter of a freehand trace. Points are converted to physical coordinates with
 * separate X and Y pixel spacing, and segments of physical length 1 or less are merged into the
 * next longer step. The closing segment from the last point to the first is then added, and the
 * sum is divided by 10 in cm mode and rounded. The trace base calls GetResultValueFromPoints as
 * points are added, and ReResultValue repeats the calculation when the scale changes.
 */
using DicomDisplayPlugin.Common.Utilities;
using DicomDisplayPlugin.Managers.DicomMeasure.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

namespace DicomDisplayPlugin.Managers.DicomMeasure.Measure.Features
{
    public class DicomTraceLineFeature : DicomTraceFeature
    {
        private readonly IDicomMeasureManager _dicomMeasureManager;

        /// <summary>
        /// 显示的名称
        /// </summary>
        public override string BriefName => "Perimeter";
        /// <summary>
        /// 单位
        /// </summary>
        public override string Unit
        {
            get
            {
                // Returns the name of the current StandardLine unit, matching the division by 10
                // applied in cm mode.
                return GetMeasureUnit();
            }
        }

        public DicomTraceLineFeature()
        {
            IsClosed = true;
            _dicomMeasureManager = Manager.AppManager.Instance.GetManager<IDicomMeasureManager>();
        }
        public DicomTraceLineFeature(MeasureDicomPoint startPoint, MeasureDicomPoint endPoint) : base(startPoint, endPoint)
        {
            IsClosed = true;
            _dicomMeasureManager = Manager.AppManager.Instance.GetManager<IDicomMeasureManager>();
        }

        /// <summary>
        /// The clone gets its own copy of the InnerPoints collection, so points edited on either copy
        /// do not show on the other.
        /// </summary>
        protected override IDicomItemFeature InClone()
        {
            return new DicomTraceLineFeature
            {
                Id = Id,
                IsClosed = IsClosed,
                InnerPoints = new ObservableCollection<MeasureDicomPoint>(InnerPoints),
                Annotation = Annotation
            };
        }

        /// <summary>
        /// 当标尺更改时重新计算结果
        /// </summary>
        public override void ReResultValue()
        {
            this.ResultValue = GetPhysicalPerimeterByPixel(GetPerimeterValue(InnerPoints.ToList()));
            OnResultsUnitChanged(Unit);
        }

        protected override double GetResultValueFromPoints(List<MeasureDicomPoint> points)
        {
            return GetPhysicalPerimeterByPixel(GetPerimeterValue(points));
        }
        #region 辅助函数
        /// <summary>
        /// The input is already in physical units from GetPerimeterValue, so this method only
        /// converts to cm and rounds. For example, 25.0 becomes 2.5 in cm mode.
        /// </summary>
        private double GetPhysicalPerimeterByPixel(float pixelLength)
        {
            StandardLine currentMeasure = _dicomMeasureManager.StandardLine;
            double unitMeasure = 1;
            if (currentMeasure.MearsureUnit == MearsureUnit.cm)
            {
                unitMeasure = unitMeasure / 10;
            }
            return Math.Round(unitMeasure * pixelLength, _dicomMeasureManager.DicomFeaturesManager.MathRoundDecimals);
        }

        /// <summary>
        /// 计算周长的Pixel Value
        /// </summary>
        /// <param name="points">传入的点集</param>
        /// <param name="isClosed">是否闭合</param>
        /// <returns></returns>
        private float GetPerimeterValue(List<MeasureDicomPoint> points, bool isClosed = true)
        {
            // With zero or one point there is no segment, and no closing segment is added either.
            if (points.Count < 2)
            {
                return 0;
            }

            double perimeter = 0;
            // j marks the last point that was counted, and a step to point i is added only when
            // its length exceeds 1; j then moves to i. For example, with spacing 1 and x = 0, 0.6,
            // 1.2, 1.8 on one row, 0.6 is skipped, 1.2 from point 0 is added, and 0.6 from point 2
            // is skipped, giving 1.2.
            for (int i = 1, j = 0; j < points.Count && i < points.Count; i++)
            {
                float xEnd = GetPhysicalXValue(points[i].X),
                     yEnd = GetPhysicalYValue(points[i].Y),
                     x2 = GetPhysicalXValue(points[j].X),
                     y2 = GetPhysicalYValue(points[j].Y);

                MeasureDicomVector pointVector = new MeasureDicomVector(xEnd - x2, yEnd - y2);


                double currentLength = pointVector.Length;
                if (Math.Abs(currentLength) > 1) //略过长度极小的线段
                {
                    perimeter += currentLength;
                    //将相邻的符合条件的点设置为j
                    j = i;
                }
            }

            // Both callers leave isClosed at its default, so this block runs on every call and
            // does not consult the IsClosed property. The closing segment runs from the very last
            // point and is never filtered by length; in the example above it adds 1.8, for 3.0 in
            // all.
            if (isClosed)
            {
                float x1 = GetPhysicalXValue(points[points.Count - 1].X),
                y1 = GetPhysicalYValue(points[points.Count - 1].Y),
                x2 = GetPhysicalXValue(points[0].X),
                y2 = GetPhysicalYValue(points[0].Y);
                MeasureDicomVector pointVector = new MeasureDicomVector(x1 - x2, y1 - y2);

                double lastSegLength = pointVector.Length;
                perimeter += lastSegLength;
            }

            // Coordinates and the result are floats, so values carry about seven significant
            // digits.
            return (float)perimeter;
        }

        private float GetPhysicalXValue(double pixelvalue)
        {
            return (float)(_dicomMeasureManager.StandardLine.CurrentPixelSpacing.PhysicalDeltaX * pixelvalue);
        }

        private float GetPhysicalYValue(double pixelvalue)
        {
            return (float)(_dicomMeasureManager.StandardLine.CurrentPixelSpacing.PhysicalDeltaY * pixelvalue);
        }

        #endregion
    }
}

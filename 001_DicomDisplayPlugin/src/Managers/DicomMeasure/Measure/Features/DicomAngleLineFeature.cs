/*
 * Three-point angle measurement. points[1] is the vertex, and the result is the unsigned angle in
 * degrees between the arms to points[0] and points[2], rounded to the manager's MathRoundDecimals.
 * The polyline base recomputes it through GetResultValueFromPoints whenever the collection holds
 * exactly three points. Angle and ReResultValue compute it on demand from InnerPoints.
 */
using DicomDisplayPlugin.Common.Utilities;
using DicomDisplayPlugin.Managers.DicomMeasure.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace DicomDisplayPlugin.Managers.DicomMeasure.Measure.Features
{
    public class DicomAngleLineFeature : DicomPolylineFeature
    {
        private readonly IDicomMeasureManager _dicomMeasureManager;
        /// <summary>
        /// 角度值
        /// </summary>
        public double Angle
        {
            get
            {
                return GetAngleValue(InnerPoints.ToList());
            }
        }
        /// <summary>
        /// 名称
        /// </summary>
        public override string BriefName => "Angle";

        public override string Unit => UtilityHelper.GetDescription(MearsureUnit.degree);

        public DicomAngleLineFeature()
        {
            IsDisplayResult = true;
            _dicomMeasureManager = Manager.AppManager.Instance.GetManager<IDicomMeasureManager>();
        }
        public DicomAngleLineFeature(MeasureDicomPoint startPoint, MeasureDicomPoint endPoint) : base(startPoint, endPoint)
        {
            IsDisplayResult = true;
            _dicomMeasureManager = Manager.AppManager.Instance.GetManager<IDicomMeasureManager>();
        }
        /// <summary>
        /// The copy gets a new point collection, so editing points on either feature leaves the
        /// other untouched. Id and Annotation are kept, while stroke settings and result state come
        /// from the constructor defaults.
        /// </summary>
        protected override IDicomItemFeature InClone()
        {
            return new DicomAngleLineFeature
            {
                Id = Id,
                InnerPoints = new ObservableCollection<MeasureDicomPoint>(InnerPoints),
                Annotation = Annotation
            };
        }

        protected override double GetResultValueFromPoints(List<MeasureDicomPoint> points)
        {
            return GetAngleValue(points);
        }

        /// <summary>
        /// 当标尺更改时重新计算结果
        /// </summary>
        public override void ReResultValue()
        {
            // The angle goes out before the unit text, and both are computed fresh at the time of
            // the call.
            OnDicomResultValueChanged(new DoubleValueChangedArgs(Angle));
            OnResultsUnitChanged(Unit);
        }

        #region  角度计算
        /// <summary>
        /// 得到角度 
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        private double GetAngleValue(List<MeasureDicomPoint> points)
        {
            // With fewer than three points there is no second arm, so 0 is returned; points after
            // the third are ignored.
            if (points == null || points.Count <= 2)
            {
                return 0;
            }
            MeasureDicomVector vector1 = points[0] - points[1];
            MeasureDicomVector vector2 = points[2] - points[1];
            // Abs folds the signed range into 0 to 180. For example, points (1,0), (0,0), (0,1)
            // give arms along (1,0) and (0,1), and Atan2(1, 0) gives 90 degrees.
            return Math.Round(Math.Abs(MeasureDicomVector.AngleBetween(vector1, vector2)), _dicomMeasureManager.DicomFeaturesManager.MathRoundDecimals);
        }
        #endregion
    }
}

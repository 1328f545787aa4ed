/*
 * Shared base of the measurement features. It owns the point collection, stroke settings, result
 * index, annotation and the events that report changes to the result value, index, unit and
 * annotation. Subclasses compute results from InnerPoints and raise those events through the
 * protected On methods. Physical lengths and unit names come from the measure manager's
 * StandardLine; the manager is obtained from AppManager when the feature is constructed. Only
 * members marked DataMember take part in DataContract serialization.
 */
using DicomDisplayPlugin.Managers.DicomMeasure.Annotations.Features;
using DicomDisplayPlugin.Managers.DicomMeasure.Common;
using DicomDisplayPlugin.Manager;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace DicomDisplayPlugin.Managers.DicomMeasure.Measure.Features
{
    /// <summary>
    /// 抽象Feature
    /// </summary>
    [DataContract]
    public abstract class DicomMeasureFeature : IDicomItemFeature, IDisposable
    {
        /// <summary>
        /// 管理器
        /// </summary>
        private readonly IDicomMeasureManager _dicomMeasureManager;
        /// <summary>
        /// 简称，如“Distance”,“Angle”
        /// </summary>
        public abstract string BriefName { get; }

        /// <summary>
        /// Each new instance gets a fresh GUID string; the clone methods copy it across, so a clone
        /// keeps the original's identity.
        /// </summary>
        public string Id { get; protected set; }
        /// <summary>
        /// 线条粗细
        /// </summary>
        [DataMember]
        public double StrokeThickness { get; set; }

        [DataMember]
        public string BorderStroke { get; set; }

        public bool IsDisplayResult { get; set; }
        /// <summary>
        /// 起始点
        /// </summary>
        public MeasureDicomPoint StartPoint
        {
            // Reads index 0 of InnerPoints, so the collection must exist and hold at least one
            // point. Setting goes through the indexer, which raises a Replace change on the
            // collection.
            get
            {
                return InnerPoints[0];
            }
            set
            {
                InnerPoints[0] = value;
            }
        }
        /// <summary>
        /// 终止点
        /// </summary>
        public MeasureDicomPoint EndPoint
        {
            get
            {
                // Needs at least two points; features built with the two-point constructor always
                // have this slot.
                return InnerPoints[1];
            }
            set
            {
                InnerPoints[1] = value;
            }
        }
        /// <summary>
        /// Null after the parameterless constructor until a caller assigns it; the two-point
        /// constructor fills it with the start and end points.
        /// </summary>
        [DataMember]
        public ObservableCollection<MeasureDicomPoint> InnerPoints { get; set; }

        /// <summary>
        /// 复制
        /// </summary>
        /// <returns></returns>
        public IDicomItemFeature Clone()
        {
            // Delegates to InClone, which concrete features override; the base version returns
            // null.
            return InClone();
        }
        protected virtual IDicomItemFeature InClone()
        {
            return null;
        }
        /// <summary>
        /// 当前编辑的点
        /// </summary>
        public int ActivePointIndex { get; set; }

        #region events
        public event EventHandler<DoubleValueChangedArgs> DicomResultValueChanged;

        public event EventHandler<DoubleValueChangedArgs> IndexInResultsChanged;

        public event EventHandler<ObjectValueChangedArgs> ResultsUnitChanged;

        public event EventHandler AnnotationChanged;
        #endregion
        /// <summary>
        /// 当标尺更改时重新计算结果
        /// </summary>
        public virtual void ReResultValue()
        {

        }

        /// <summary>
        /// Base storage only; the polyline, trace and straight-line features override it to also
        /// rewrite Annotation.
        /// </summary>
        public virtual double IndexInResults { get; set; }


        /// <summary>
        /// 标签
        /// </summary>
        [DataMember]
        public virtual string Annotation { get; set; }
        /// <summary>
        /// 衡量标准
        /// </summary>
        public virtual string Unit
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Dash pattern for drawing. It stays null unless a subclass sets it, as the polyline and
        /// trace features do with {1, 7}.
        /// </summary>
        public List<double> StrokeDashArray { get; set; }

        /// <summary>
        /// InnerPoints stays null here, so subclasses that use this constructor cannot attach
        /// collection handlers in their own constructors.
        /// </summary>
        protected DicomMeasureFeature()
        {
            this.Id = Guid.NewGuid().ToString();
            StrokeThickness = 2;
            BorderStroke = "#EEEE00";
            _dicomMeasureManager = Manager.AppManager.Instance.GetManager<IDicomMeasureManager>();
        }

        protected DicomMeasureFeature(MeasureDicomPoint startPoint, MeasureDicomPoint endPoint)
        {
            this.Id = Guid.NewGuid().ToString();
            StrokeThickness = 2;
            BorderStroke = "#EEEE00";
            _dicomMeasureManager = Manager.AppManager.Instance.GetManager<IDicomMeasureManager>();
            this.InnerPoints = new ObservableCollection<MeasureDicomPoint> { startPoint, endPoint };
        }
        #region Others

        /// <summary>
        /// The pixel length is scaled by PhysicalDeltaX (millimetres per pixel, X spacing only),
        /// and by a further 1/10 in cm mode.
        /// </summary>
        protected double GetPhysicalLengthByPixel(double pixelLength)
        {
            StandardLine currentMeasure = _dicomMeasureManager.StandardLine;
            double unitMeasure = currentMeasure.CurrentPixelSpacing.PhysicalDeltaX;
            if (currentMeasure.MearsureUnit == MearsureUnit.cm)
            {
                unitMeasure = currentMeasure.CurrentPixelSpacing.PhysicalDeltaX / 10;
            }
            // For example, a spacing of 0.5 and 120 pixels give 60 in mm mode and 6 in cm mode,
            // before rounding to MathRoundDecimals.
            return Math.Round(unitMeasure * pixelLength, _dicomMeasureManager.DicomFeaturesManager.MathRoundDecimals);
        }

        protected string GetMeasureUnit()
        {
            // Returns the enum member's name, so the text follows the StandardLine unit at the
            // moment of the call.
            return _dicomMeasureManager.StandardLine.MearsureUnit.ToString();
        }



        protected virtual void OnDicomResultValueChanged(DoubleValueChangedArgs e)
        {
            // Handlers run synchronously inside the caller; with no subscribers, nothing happens.
            DicomResultValueChanged?.Invoke(this, e);
        }

        protected virtual void OnIndexInResultsChanged(DoubleValueChangedArgs e)
        {
            IndexInResultsChanged?.Invoke(this, e);
        }

        protected virtual void OnAnnotationChanged()
        {
            AnnotationChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnResultsUnitChanged(string unit)
        {
            ResultsUnitChanged?.Invoke(this, new ObjectValueChangedArgs(unit));
        }
        public virtual void Dispose() { }
        #endregion
    }
}

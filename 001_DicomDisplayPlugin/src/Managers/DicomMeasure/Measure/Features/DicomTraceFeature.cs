/*
 * Base of freehand-trace measurements. It stores a result index that is mirrored into the
 * annotation text, a ResultValue whose setter always raises DicomResultValueChanged, and a closed
 * flag. A handler on the point collection recomputes ResultValue via GetResultValueFromPoints on
 * every change while at least two points are held. A trace that grows one point per mouse move is
 * therefore re-measured on each move.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using DicomDisplayPlugin.Managers.DicomMeasure.Common;

namespace DicomDisplayPlugin.Managers.DicomMeasure.Measure.Features
{
    public abstract class DicomTraceFeature : DicomMeasureFeature
    {
        private double _indexInResults = 0;
        private string _annotation;
        private double _resultValue;

        /// <summary>
        /// 标签
        /// </summary>
        public override string Annotation
        {
            get { return _annotation; }
            set
            {
                _annotation = value;
                OnAnnotationChanged();
            }
        }

        public override double IndexInResults
        {
            get
            {
                return _indexInResults;
            }
            set
            {
                // Differences of 0.001 or less are ignored. A real change writes the index as the
                // annotation (4 becomes "4") and raises AnnotationChanged, then
                // IndexInResultsChanged.
                if (Math.Abs(_indexInResults - value) > 1e-3)
                {
                    _indexInResults = value;
                    Annotation = _indexInResults.ToString();
                    OnIndexInResultsChanged(new DoubleValueChangedArgs(_indexInResults));
                }
            }
        }
        /// <summary>
        /// 结果值
        /// </summary>
        public double ResultValue
        {
            get { return _resultValue; }
            protected set
            {
                _resultValue = value;
                OnDicomResultValueChanged(new DoubleValueChangedArgs(_resultValue));
            }
        }
        /// <summary>
        /// 是否闭合
        /// </summary>
        public bool IsClosed { get; set; }

        /// <summary>
        /// InnerPoints is null at this point, so instances made with this constructor carry no
        /// recompute handler.
        /// </summary>
        protected DicomTraceFeature()
        {
            IsDisplayResult = true;
            StrokeDashArray = new List<double>() { 1, 7 };

            if (InnerPoints != null)
            {
                InnerPoints.CollectionChanged += OnCollectionChanged;
            }
        }
        protected DicomTraceFeature(MeasureDicomPoint startPoint, MeasureDicomPoint endPoint) : base(startPoint, endPoint)
        {
            IsDisplayResult = true;
            StrokeDashArray = new List<double>() { 1, 7 };

            if (InnerPoints != null)
            {
                InnerPoints.CollectionChanged += OnCollectionChanged;
            }
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var points = sender as ObservableCollection<MeasureDicomPoint>;
            // Two points are enough here, unlike the polyline base, which waits for exactly three.
            if (points != null && points.Count > 1)
            {
                this.ResultValue = GetResultValueFromPoints(points.ToList());
            }
        }

        /// <summary>
        /// The base returns 0 for traces that do not override it.
        /// </summary>
        protected virtual double GetResultValueFromPoints(List<MeasureDicomPoint> points)
        {
            return 0;
        }
    }
}

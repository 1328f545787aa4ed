/*
 * Base for polyline measurements. It keeps a result value, a result index that is mirrored into
 * the annotation text, and a dashed stroke. A handler on the point collection recomputes
 * ResultValue through the overridable GetResultValueFromPoints, but only when the collection holds
 * exactly three points. The ResultValue setter raises DicomResultValueChanged on every assignment.
 */
using DicomDisplayPlugin.Managers.DicomMeasure.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace DicomDisplayPlugin.Managers.DicomMeasure.Measure.Features
{
    public abstract class DicomPolylineFeature : DicomMeasureFeature
    {
        private double _resultValue = 0;
        private double _indexInResults = 0;
        private string _annotation;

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
        #region Calcuate
        public double SplineTension { get; protected set; }
        public bool IsClosed { get; set; }
        public override double IndexInResults
        {
            get
            {
                return _indexInResults;
            }
            set
            {
                // Changes smaller than 0.001 are ignored. Otherwise the index becomes the
                // annotation text (2 becomes "2"), and AnnotationChanged fires before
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
            // Raises the event even when the new value equals the old one.
            protected set
            {
                _resultValue = value;
                OnDicomResultValueChanged(new DoubleValueChangedArgs(_resultValue));
            }
        }
        #endregion

        /// <summary>
        /// InnerPoints is still null here, so instances made this way, including clones, do not
        /// recompute on point changes.
        /// </summary>
        protected DicomPolylineFeature()
        {
            StrokeDashArray = new List<double>() { 1, 7 };

            if (InnerPoints != null)
            {
                InnerPoints.CollectionChanged += OnCollectionChanged;
            }
        }

        protected DicomPolylineFeature(MeasureDicomPoint startPoint, MeasureDicomPoint endPoint) : base(startPoint, endPoint)
        {
            StrokeDashArray = new List<double>() { 1, 7 };

            if (InnerPoints != null)
            {
                InnerPoints.CollectionChanged += OnCollectionChanged;
            }
        }
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var points = sender as ObservableCollection<MeasureDicomPoint>;
            // Requires exactly three points. A two-point or four-point state leaves the last
            // result as it was, while replacing a point when three are held recomputes it.
            if (points != null && points.Count == 3)
            {
                this.ResultValue = GetResultValueFromPoints(points.ToList());
            }
        }

        /// <summary>
        /// The base returns 0; subclasses such as the angle feature supply the calculation.
        /// </summary>
        protected virtual double GetResultValueFromPoints(List<MeasureDicomPoint> points)
        {
            return 0;
        }
    }
}

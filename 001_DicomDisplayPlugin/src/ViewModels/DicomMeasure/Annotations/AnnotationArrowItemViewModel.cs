/*
 * Mirrors an arrow annotation feature as a bindable shape: stroke, thickness and both end points
 * come from the feature, and the arrow head is a fixed 8 by 8. When the base class reports a
 * change to the internal point collection, the start and end points are re-read from the feature
 * once the collection holds exactly two points.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Xml.Serialization;
using DicomDisplayPlugin.Common.Utilities;
using DicomDisplayPlugin.Managers.DicomMeasure;
using DicomDisplayPlugin.Managers.DicomMeasure.Annotations.Features;
using DicomDisplayPlugin.Managers.DicomMeasure.Features;
using DicomDisplayPlugin.Managers.DicomMeasure.Measure.Features;
using Alsaren.IUS.Common.Utilities;

namespace DicomDisplayPlugin.ViewModels.DicomMeasure.Annotations
{ 
    public class AnnotationArrowItemViewModel : AnnotationItemShapeViewModel
    {
        #region new property

        private MeasureDicomPoint _startPoint;
        public MeasureDicomPoint StartPoint
        {
            get { return _startPoint; }
            set
            {
                _startPoint = value;
                OnPropertyChanged(() => StartPoint);
            }
        }

        private MeasureDicomPoint _endPoint;
        public MeasureDicomPoint EndPoint
        {
            get { return _endPoint; }
            set
            {
                _endPoint = value;
                OnPropertyChanged(() => EndPoint);
            }
        }

        //箭头的宽度
        private double _arrowHeadWidth;
        public double ArrowHeadWidth
        {
            get { return _arrowHeadWidth; }
            set
            {
                _arrowHeadWidth = value;
                OnPropertyChanged(() => ArrowHeadWidth);
            }
        }

        //箭头的高度
        private double _arrowHeadHeight;
        public double ArrowHeadHeight
        {
            get { return _arrowHeadHeight; }
            set
            {
                _arrowHeadHeight = value;
                OnPropertyChanged(() => ArrowHeadHeight);
            }
        }

        #endregion

        /// <summary>
        /// The head size is set here and never read from the feature, so every arrow starts with an
        /// 8 by 8 head.
        /// </summary>
        public AnnotationArrowItemViewModel(AnnotationArrowItemFeature dicomFeature) : base(dicomFeature)
        {
            ArrowHeadWidth = 8;
            ArrowHeadHeight = 8;

            StrokeThickness = dicomFeature.StrokeThickness;   
            BorderStroke = dicomFeature.BorderStroke;  

            // These are assigned to the fields, not the properties, so construction raises no
            // change notification for the points.
            _startPoint = dicomFeature.StartPoint;
            _endPoint = dicomFeature.EndPoint;
        }

        protected override void OnInternalPointsChanged(ObservableCollection<MeasureDicomPoint> points, NotifyCollectionChangedEventArgs e)
        {
            // With any other count, for example a single point, StartPoint and EndPoint keep their
            // previous values. The cast holds because the constructor only accepts an
            // AnnotationArrowItemFeature.
            if (points != null && points.Count == 2)
            {
                StartPoint = ((AnnotationArrowItemFeature)DicomFeature).StartPoint;
                EndPoint = ((AnnotationArrowItemFeature)DicomFeature).EndPoint;
            } 
        }
    }

}

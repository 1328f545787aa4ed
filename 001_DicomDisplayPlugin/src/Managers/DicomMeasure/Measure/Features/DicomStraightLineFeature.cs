/*
 * Straight distance measurement. Length and change notifications come from the line base, and this
 * class adds the short name and labels the feature with its result index followed by ".D".
 */
using DicomDisplayPlugin.Managers.DicomMeasure.Common;
using System.Collections.ObjectModel;

namespace DicomDisplayPlugin.Managers.DicomMeasure.Measure.Features
{
    public class DicomStraightLineFeature : DicomLineFeature
    {
        private double _indexInResults = 0;
        private string _annotation;

        public override double IndexInResults
        {
            get { return _indexInResults; }
            set
            {
                // Uses an exact comparison, unlike the 0.001 tolerance of the polyline and trace
                // features. For example, index 3 gives the annotation "3.D".
                if (_indexInResults != value)
                {
                    _indexInResults = value;
                    Annotation = $"{_indexInResults}.D";
                    OnIndexInResultsChanged(new DoubleValueChangedArgs(_indexInResults));
                }
            }
        }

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

        public override string BriefName => "Distance";
        
        public DicomStraightLineFeature()
        {
            IsDisplayResult = true;
        }

        public DicomStraightLineFeature(MeasureDicomPoint startPoint, MeasureDicomPoint endPoint) : base(startPoint, endPoint)
        {
            IsDisplayResult = true;
        }

        /// <summary>
        /// Copies Id, a new point collection and the annotation; other settings return to
        /// constructor defaults. Because InnerPoints is assigned after construction, the copy has
        /// no collection handler.
        /// </summary>
        protected override IDicomItemFeature InClone()
        {
            return new DicomStraightLineFeature
            {
                Id = Id,
                InnerPoints = new ObservableCollection<MeasureDicomPoint>(InnerPoints),
                Annotation = Annotation,
            };
        }
    }
}

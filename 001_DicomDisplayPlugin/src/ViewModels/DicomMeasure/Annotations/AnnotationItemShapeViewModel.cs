/*
 * Base view model for one drawn annotation, tied to a single IDicomItemFeature. The constructor
 * copies the feature's Id, fetches the measure manager and subscribes to the feature's InnerPoints
 * collection. Every change to that collection recomputes AdornerRegion from the points' bounding
 * rectangle through the features manager. The base recompute pads the rectangle by half the stroke
 * thickness, and subclasses may override it. The constructor does not compute an initial region; a
 * subclass must call OnInternalPointsChanged itself. Each property setter raises a change
 * notification even when the value is unchanged. DoDispose removes the subscription.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq.Expressions;
using DicomDisplayPlugin.ViewModels.DicomMeasure.Areas;
using Alsaren.IUS.Common.Client.ViewModels;
using DicomDisplayPlugin.Manager;
using DicomDisplayPlugin.Managers.DicomMeasure;

namespace DicomDisplayPlugin.ViewModels.DicomMeasure.Annotations
{
    /// <summary>
    ///     Describes how to draws a dicom annotation in dicom region
    /// </summary>
    public abstract class AnnotationItemShapeViewModel : ViewModel, IDicomAdornerViewModel
    {
        private double _strokeThickness;
        private bool _isActive;
        private string _borderStroke;
        private string _background;
        private string _id;
        
        private MeasureDicomRect _adornerRegion;
        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                _isActive = value;
                OnPropertyChanged(() => IsActive);
            }
        }
        public string Annotation { get; set; }

        public MeasureDicomRect AdornerRegion
        {
            get { return _adornerRegion; }
            set
            {
                _adornerRegion = value;
                OnPropertyChanged(() => AdornerRegion);
            }
        }

        public double StrokeThickness
        {
            get { return _strokeThickness; }
            set
            {
                _strokeThickness = value;
                OnPropertyChanged(() => StrokeThickness);
            }
        }

        public string BorderStroke
        {
            get { return _borderStroke; }
            set
            {
                _borderStroke = value;
                OnPropertyChanged(() => BorderStroke);
            }
        }

        public string Background
        {
            get { return _background; }
            set
            {
                _background = value;
                OnPropertyChanged(() => Background);
            }
        }

        public string Id
        {
            get { return _id; }
            private set
            {
                _id = value;
                OnPropertyChanged(() => Id);
            }
        }

        public IDicomItemFeature DicomFeature { get; }
        protected readonly IDicomMeasureManager DicomMeasureManager;
        /// <summary>
        /// dicomFeature is dereferenced at once, so it must not be null.
        /// </summary>
        protected AnnotationItemShapeViewModel(IDicomItemFeature dicomFeature)
        {
            // Id has a private setter, so it stays the feature's Id from construction on.
            Id = dicomFeature.Id;
            DicomMeasureManager = AppManager.Instance.GetManager<IDicomMeasureManager>();
            DicomFeature = dicomFeature;
            // The collection holds a delegate to this view model until DoDispose unsubscribes, so
            // a view model that is never disposed keeps getting point updates.
            DicomFeature.InnerPoints.CollectionChanged += OnPointCollectionChanged;
        }

        private void OnPointCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Events from any sender that is not an ObservableCollection<MeasureDicomPoint> are
            // ignored.
            var feature = sender as ObservableCollection<MeasureDicomPoint>;
            if (feature != null)
            {
                OnInternalPointsChanged(feature, e);
            }
        }

        protected virtual void OnInternalPointsChanged(ObservableCollection<MeasureDicomPoint> points , NotifyCollectionChangedEventArgs e)
        {
            // Only Width and Height grow, so the region extends right and down. For example, a 100
            // x 40 bounding box with StrokeThickness 4 becomes 102 x 42 with Left and Top
            // unchanged.
            var region = DicomMeasureManager.DicomFeaturesManager.GetDicomRectFromPoints(points);
            region.Width += StrokeThickness / 2;
            region.Height += StrokeThickness/2;
            // Assigning through the property raises AdornerRegion so the bound adorner moves to
            // the new bounds.
            AdornerRegion = region;
        }

        protected override void DoDispose()
        {
            DicomFeature.InnerPoints.CollectionChanged -= OnPointCollectionChanged;
            base.DoDispose();
        }
    }
}

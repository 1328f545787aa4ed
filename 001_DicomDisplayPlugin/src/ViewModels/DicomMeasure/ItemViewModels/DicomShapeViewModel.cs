/*
 * Display-side wrapper around one measurement feature: it copies the feature's id, border stroke
 * and dash pattern, and it tracks the feature's points and annotation through events on the
 * feature. Stroke thickness and annotation font size come from the manager's measurement settings
 * and are recomputed whenever a setting changes. Thickness is forced to 0 while ShowCursorLine is
 * off. Activation changes are passed to a virtual hook for subclasses, and every event
 * subscription made in the constructor is removed in DoDispose.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using DicomDisplayPlugin.Manager;
using DicomDisplayPlugin.ViewModels.DicomMeasure.Areas;
using DicomDisplayPlugin.Managers.DicomMeasure;
using Alsaren.IUS.Common.Client.ViewModels;
using DicomDisplayPlugin.Managers.DicomMeasure.Measure.Features;

namespace DicomDisplayPlugin.ViewModels.DicomMeasure.ItemViewModels
{
    public abstract class DicomShapeViewModel : ViewModel, IDicomAdornerViewModel
    {
        private ObservableCollection<MeasureDicomPoint> _pointCollection;
        private string _annotation;
        private bool _isActive;
        private double _strokeThickness;
        private MeasureDicomRect _adornerRegion;
        private string _border;
        private IReadOnlyList<double> _strokeDashArray;
        private readonly IDicomMeasureManager _dicomMeasureManager;
        private string _id;
        private int _annotationFontSize;

        /// <summary>
        /// Declared as IDicomItemFeature but set only by the constructor from a
        /// DicomMeasureFeature; the annotation subscription and InitStrokeThickness rely on casting
        /// it back.
        /// </summary>
        public IDicomItemFeature DicomFeature { get; }

        public ObservableCollection<MeasureDicomPoint> Points
        {
            get
            {
                return _pointCollection;
            }
            set
            {
                _pointCollection = value;
                OnPropertyChanged(() => Points);
            }
        }

        public string Annotation
        {
            get { return _annotation; }
            set
            {
                _annotation = value;
                OnPropertyChanged(() => Annotation);
            }
        }

        public int AnnotationFontSize
        {
            get { return _annotationFontSize; }
            set
            {
                _annotationFontSize = value;
                OnPropertyChanged(() => AnnotationFontSize);
            }
        }

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                if (_isActive != value)
                {
                    _isActive = value;
                    IsActiveChanged(_isActive);
                    OnPropertyChanged(() => IsActive);
                }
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
            get { return _border; }
            set
            {
                _border = value;
                OnPropertyChanged(() => BorderStroke);
            }
        }

        public IReadOnlyList<double> StrokeDashArray
        {
            get { return _strokeDashArray; }
            set
            {
                // Compares references, so assigning a new list with the same numbers still
                // notifies.
                if (_strokeDashArray != value)
                {
                    _strokeDashArray = value;
                    OnPropertyChanged(() => StrokeDashArray);
                }
            }
        }

        public MeasureDicomRect AdornerRegion
        {
            get { return _adornerRegion; }
            set
            {
                _adornerRegion = value;
                OnPropertyChanged(() => AdornerRegion);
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

        protected DicomShapeViewModel(DicomMeasureFeature dicomFeature)
        {
            _dicomMeasureManager = AppManager.Instance.GetManager<IDicomMeasureManager>();
            _dicomMeasureManager.MeasurDicomSettings.SettingValueChanged += OnSettingValueChanged;

            // Id, stroke and dash values are copied once here; unlike points and annotation, this
            // class does not follow later changes to them.
            Id = dicomFeature.Id;
            DicomFeature = dicomFeature;
            BorderStroke = dicomFeature.BorderStroke;
            StrokeDashArray = dicomFeature.StrokeDashArray;
            // A virtual call from the constructor: an override runs before the derived constructor
            // body, so it cannot use fields that body sets.
            InitStrokeThickness();
            AnnotationFontSize = _dicomMeasureManager.MeasurDicomSettings.AnnotationFontSize;

            // Shares the feature's collection object rather than copying it, and sets the field
            // directly so no notification fires during construction.
            _pointCollection = DicomFeature.InnerPoints;
            // Annotation is not copied here, so it stays null until the feature raises
            // AnnotationChanged.
            DicomFeature.InnerPoints.CollectionChanged += InnerPoints_CollectionChanged;
            ((DicomMeasureFeature)DicomFeature).AnnotationChanged += OnAnnotationChanged;
        }

        protected virtual void InitStrokeThickness()
        {
            if (_dicomMeasureManager.MeasurDicomSettings.ShowCursorLine)
            {
                // With ShowCursorLine off the outline has thickness 0; turning it back on restores
                // the feature's own thickness through OnSettingValueChanged.
                StrokeThickness = ((DicomMeasureFeature)DicomFeature).StrokeThickness;
            }
            else
            {
                StrokeThickness = 0;
            }
        }

        private void OnAnnotationChanged(object sender, System.EventArgs e)
        {
            // Reads the annotation from the sender, not from DicomFeature; a sender that is not a
            // DicomMeasureFeature is ignored.
            var annotationChanged = sender as DicomMeasureFeature;
            if (annotationChanged != null)
            {
                Annotation = annotationChanged.Annotation;
            }
        }

        private void InnerPoints_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Reassigns the same collection so that the Points notification fires on every add,
            // remove or replace inside it.
            Points = DicomFeature.InnerPoints;
        }

        protected virtual void IsActiveChanged(bool isActive)
        { }

        private void OnSettingValueChanged(object sender, System.EventArgs e)
        {
            if (_dicomMeasureManager.MeasurDicomSettings.ShowCursorLine)
            {
                // Overrides of InitStrokeThickness are not consulted here, so any setting change
                // resets thickness to the feature's value or to 0.
                StrokeThickness = DicomFeature.StrokeThickness;
            }
            else
            {
                StrokeThickness = 0;
            }
            AnnotationFontSize = _dicomMeasureManager.MeasurDicomSettings.AnnotationFontSize;
        }

        protected override void DoDispose()
        {
            if (_dicomMeasureManager != null)
            {
                _dicomMeasureManager.MeasurDicomSettings.SettingValueChanged -= OnSettingValueChanged;
            }
            if (DicomFeature != null)
            {
                DicomFeature.InnerPoints.CollectionChanged -= InnerPoints_CollectionChanged;
                ((DicomMeasureFeature)DicomFeature).AnnotationChanged -= OnAnnotationChanged;
            }
            base.DoDispose();
        }
    }
}

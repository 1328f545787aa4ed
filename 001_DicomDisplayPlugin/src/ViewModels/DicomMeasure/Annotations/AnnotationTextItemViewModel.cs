/*
 * View model for a text annotation. Text is written through to the underlying
 * AnnotationTextItemFeature. IsEditing is read from and written to the feature directly. FontSize
 * follows the AnnotationFontSize setting through SettingValueChanged. When editing ends with blank
 * text, the feature is removed from the features manager. The region is centred on the top-left
 * corner of the points' bounding box, and no stroke padding is added as in the base.
 */
using DicomDisplayPlugin.Manager;
using DicomDisplayPlugin.Managers.DicomMeasure;
using DicomDisplayPlugin.Managers.DicomMeasure.Annotations.Features;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq.Expressions;
using Alsaren.IUS.Common.Log;

namespace DicomDisplayPlugin.ViewModels.DicomMeasure.Annotations
{
    public sealed class AnnotationTextItemViewModel : AnnotationItemShapeViewModel
    {
        private string _text;
        private readonly IDicomMeasureManager _dicomMeasureManager;
        private int _fontSize;

        public string Text
        {
            get { return _text; }
            set
            {
                if (_text != value)
                {
                    // Writes go through to the feature. The constructor sets _text straight from
                    // the feature, so the first load writes nothing back.
                    _text = value;
                    ((AnnotationTextItemFeature) DicomFeature).Text = value;
                    OnPropertyChanged(() => Text);
                }
            }
        }

        public int FontSize
        {
            get { return _fontSize; }
            set
            {
                if (_fontSize != value)
                {
                    _fontSize = value;
                    OnPropertyChanged(() => FontSize);
                }
            }
        }

        public bool IsEditing
        {
            // There is no backing field; the cast is valid because the constructor only accepts an
            // AnnotationTextItemFeature.
            get { return ((AnnotationTextItemFeature) DicomFeature).IsEditing; }
            set
            {
                ((AnnotationTextItemFeature) DicomFeature).IsEditing = value;
                // Removal happens only when editing ends. The null check runs first, so Trim is
                // never called on null; for example, Text "   " trims to empty and the feature is
                // removed.
                if (value == false)
                {
                    if (string.IsNullOrEmpty(Text) || string.IsNullOrEmpty(Text.Trim()))
                    {
                        _dicomMeasureManager.DicomFeaturesManager.RemoveDicomItemFeature(DicomFeature);
                    }
                }
                // The notification is raised even when the feature has just been removed.
                OnPropertyChanged(()=> IsEditing);

            }
        }

        public AnnotationTextItemViewModel(AnnotationTextItemFeature dicomFeature) : base(dicomFeature)
        {
            _dicomMeasureManager = AppManager.Instance.GetManager<IDicomMeasureManager>();
            _text = dicomFeature.Text;
            // Set through the property so the initial size is announced to bindings.
            FontSize = _dicomMeasureManager.MeasurDicomSettings.AnnotationFontSize;
            // The base constructor computes no region, so the initial one is built here. The null
            // event args are ignored by the override.
            OnInternalPointsChanged(dicomFeature.InnerPoints , null);
            _dicomMeasureManager.MeasurDicomSettings.SettingValueChanged += MeasurDicomSettings_SettingValueChanged;
        }

        private void MeasurDicomSettings_SettingValueChanged(object sender, EventArgs e)
        {
            // Any setting change re-reads the font size, and the FontSize guard suppresses the
            // notification when the value is unchanged.
            FontSize = _dicomMeasureManager.MeasurDicomSettings.AnnotationFontSize;
        }

        protected override void OnInternalPointsChanged(ObservableCollection<MeasureDicomPoint> points, NotifyCollectionChangedEventArgs e)
        {
            var annotationRect = DicomMeasureManager.DicomFeaturesManager.GetDicomRectFromPoints(points);
            // For example, a bounding box at Left 50, Top 30, Width 40, Height 20 gives a region
            // at (30, 20) of 40 x 20. That region is centred on the point (50, 30).
            var x = annotationRect.Left - annotationRect.Width / 2;
            var y = annotationRect.Top - annotationRect.Height / 2;
            AdornerRegion = new MeasureDicomRect(x , y , annotationRect.Width , annotationRect.Height);
        }

        protected override void DoDispose()
        {
            // Checks the manager before unsubscribing, then lets the base remove its points
            // subscription.
            if (_dicomMeasureManager != null)
            {
                _dicomMeasureManager.MeasurDicomSettings.SettingValueChanged -= MeasurDicomSettings_SettingValueChanged;
            }
            base.DoDispose();
        }
    }
}

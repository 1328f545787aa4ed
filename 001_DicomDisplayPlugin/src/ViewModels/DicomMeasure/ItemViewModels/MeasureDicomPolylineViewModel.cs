/*
 * Adds closed-shape and spline-tension state to the shared shape view model for a polyline
 * feature, taking IsClosed from the feature at construction.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using DicomDisplayPlugin.Managers.DicomMeasure.Measure.Features;
using DicomDisplayPlugin.Managers.DicomMeasure;

namespace DicomDisplayPlugin.ViewModels.DicomMeasure.ItemViewModels
{
    public class MeasureDicomPolylineViewModel : DicomShapeViewModel, IMeasureDicomPolylineViewModel
    {
        private bool _isClosed;
        private double _splineTension;

        public bool IsClosed
        {
            get
            {
                return _isClosed;
            }
            set
            {
                if (_isClosed != value)
                {
                    _isClosed = value;
                    OnPropertyChanged(() => IsClosed);
                }
            }
        }

        public double SplineTension
        {
            get
            {
                return _splineTension;
            }
            set
            {
                // Changes of 0.001 or less are ignored: from 0.5, setting 0.5008 keeps 0.5 and
                // raises nothing, while setting 0.502 is stored and notified.
                if (Math.Abs(_splineTension - value) > 0.001)
                {
                    _splineTension = value;
                    OnPropertyChanged(() => SplineTension);
                }
            }
        }
        #region Constructors
        public MeasureDicomPolylineViewModel(DicomPolylineFeature feature) : base(feature)
        {
            // SplineTension is not read from the feature, so it starts at 0 until it is set.
            IsClosed = feature.IsClosed;
        }
        #endregion
    }
}

/*
 * Abstract base for traced shapes that adds an IsClosed flag to the shape view model; the flag
 * notifies only when its value actually changes, and derived classes set it from their feature.
 */
using DicomDisplayPlugin.Managers.DicomMeasure.Measure.Features;

namespace DicomDisplayPlugin.ViewModels.DicomMeasure.ItemViewModels
{
    public abstract class MeasureDicomTraceShapeViewModelBase:DicomShapeViewModel
    {
        private bool _isClosed;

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

        protected MeasureDicomTraceShapeViewModelBase(DicomMeasureFeature feature) : base(feature)
        {
        }
    }
}

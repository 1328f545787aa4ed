/*
 * View model for a traced area; it copies the feature's closed flag once at construction and does
 * not follow later changes.
 */
using DicomDisplayPlugin.Managers.DicomMeasure.Measure.Features;

namespace DicomDisplayPlugin.ViewModels.DicomMeasure.ItemViewModels
{
    public class MeasureDicomTraceAreaViewModel:MeasureDicomTraceShapeViewModelBase, IMeasureDicomTraceAreaViewModel
    {
        public MeasureDicomTraceAreaViewModel(DicomTraceAreaFeature feature) : base(feature)
        {
            IsClosed = feature.IsClosed;
        }
    }
}

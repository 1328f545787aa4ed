/*
 * View model for a traced line; it copies the feature's closed flag once at construction and does
 * not follow later changes.
 */
using DicomDisplayPlugin.Managers.DicomMeasure.Measure.Features;

namespace DicomDisplayPlugin.ViewModels.DicomMeasure.ItemViewModels
{
    public class MeasureDicomTraceLineViewModel:MeasureDicomTraceShapeViewModelBase, IMeasureDicomTraceLineViewModel
    {
        public MeasureDicomTraceLineViewModel(DicomTraceLineFeature feature):base(feature)
        {
            IsClosed = feature.IsClosed;
        }
    }
}

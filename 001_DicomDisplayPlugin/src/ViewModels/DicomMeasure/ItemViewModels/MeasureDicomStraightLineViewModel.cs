/*
 * Binds a straight line feature to the shared shape view model, adding only the straight line
 * interface and no state of its own.
 */
using DicomDisplayPlugin.Managers.DicomMeasure.Measure.Features;

namespace DicomDisplayPlugin.ViewModels.DicomMeasure.ItemViewModels
{
    /// <summary>
    /// ViewModel of MeasureDicomStraightLine.
    /// </summary>
    public class MeasureDicomStraightLineViewModel : DicomShapeViewModel, IMeasureDicomStraightLineViewModel
    {
        #region Constructors
        public MeasureDicomStraightLineViewModel(DicomStraightLineFeature feature) : base(feature)
        {
        }
        #endregion
    }
}

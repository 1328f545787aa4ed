/*
 * Shows a standard line feature through the shared shape view model, taking the stroke thickness
 * from the feature itself.
 */
using System.Linq.Expressions;
using System.Windows;
using DicomDisplayPlugin.Manager;
using DicomDisplayPlugin.Managers.DicomMeasure;
using DicomDisplayPlugin.Managers.DicomMeasure.Features;

namespace DicomDisplayPlugin.ViewModels.DicomMeasure.ItemViewModels
{
    public class MeasureDicomStandardLineViewModel : DicomShapeViewModel, IMeasureDicomStandardLineViewModel
    {
        #region Constructors

        public MeasureDicomStandardLineViewModel(DicomStandardLineFeature feature) : base(feature)
        {
        }
        #endregion

        protected override void InitStrokeThickness()
        {
            // The cast holds as long as DicomFeature is the DicomStandardLineFeature passed to the
            // constructor.
            StrokeThickness = ((DicomStandardLineFeature)DicomFeature).StrokeThickness;
        }

    }
}

/*
 * Gives the standard line calibration tool a translated Description in every language, including
 * English; Explain is not set here.
 */
using Alsaren.IUS.Common.Utilities;

using DicomDisplayPlugin.Managers.DicomMeasure.Common;
using DicomDisplayPlugin.ViewModels.DicomMeasure.Areas;
using DicomDisplayPlugin.Managers.DicomMeasure.Measure.ToolItems;
using DicomDisplayPlugin.Managers.DicomMeasure;

namespace DicomDisplayPlugin.ViewModels.DicomMeasure.Tools
{
    public class DicomStandardLineItemViewModel : DicomMeasureItemViewModel
    {
        public DicomStandardLineItemViewModel(DicomStandardLineToolItem dicomMeasuretoolItem) : base(dicomMeasuretoolItem)
        {
            Description = TranslateHelper.Translate("StandardLineCalibration");
        }
    }
}

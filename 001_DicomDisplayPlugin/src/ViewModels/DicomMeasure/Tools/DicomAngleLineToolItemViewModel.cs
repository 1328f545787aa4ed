/*
 * Sets the angle tool's labels: Description is always the fixed text "Angle", and Explain gets its
 * translation only when the current language is not English.
 */
using Alsaren.IUS.Common.Utilities;

using DicomDisplayPlugin.Managers.DicomMeasure.Measure.ToolItems;
using DicomDisplayPlugin.ViewModels.DicomMeasure.Areas;

namespace DicomDisplayPlugin.ViewModels.DicomMeasure.Tools
{
    public class DicomAngleLineToolItemViewModel : DicomMeasureItemViewModel
    {
        public DicomAngleLineToolItemViewModel(DicomAngleLineToolItem dicomMeasureItem) : base(dicomMeasureItem)
        {
            Description = "Angle";
            if (TranslateHelper.CurrentLanguage != "English")
                Explain = TranslateHelper.Translate("Angle");
        }
    }
}

/*
 * Labels the distance tool: Description stays the fixed text "Distance", and Explain is translated
 * from the same key only when the current language is not English.
 */
using Alsaren.IUS.Common.Utilities;

using DicomDisplayPlugin.Managers.DicomMeasure.Measure.ToolItems;
using DicomDisplayPlugin.ViewModels.DicomMeasure.Areas;

namespace DicomDisplayPlugin.ViewModels.DicomMeasure.Tools
{
    public class DicomStraightLineItemViewModel : DicomMeasureItemViewModel
    {
        public DicomStraightLineItemViewModel(DicomStraightLineToolItem dicomMeasureItem) : base(dicomMeasureItem)
        {
            Description = "Distance";
            if (TranslateHelper.CurrentLanguage != "English")
                Explain = TranslateHelper.Translate("Distance");
        }
    }
}

/*
 * Labels the trace line tool with the fixed Description "Perimeter", translating the same word
 * into Explain only when the current language is not English.
 */
using Alsaren.IUS.Common.Utilities;

using DicomDisplayPlugin.Managers.DicomMeasure.Measure.ToolItems;
using DicomDisplayPlugin.ViewModels.DicomMeasure.Areas;

namespace DicomDisplayPlugin.ViewModels.DicomMeasure.Tools
{
    public class DicomTraceLineToolItemViewModel : DicomMeasureItemViewModel
    {
        public DicomTraceLineToolItemViewModel(DicomTraceLineToolItem dicomMeasureItem) : base(dicomMeasureItem)
        {
            Description = "Perimeter";
            if (TranslateHelper.CurrentLanguage != "English")
                Explain = TranslateHelper.Translate("Perimeter");
        }
    }
}

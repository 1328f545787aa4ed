/*
 * Labels the trace area tool with the fixed Description "Area"; when the language is not English,
 * Explain takes the translation of a different key, "TraceArea".
 */
using Alsaren.IUS.Common.Utilities;

using DicomDisplayPlugin.Managers.DicomMeasure.Measure.ToolItems;
using DicomDisplayPlugin.ViewModels.DicomMeasure.Areas;

namespace DicomDisplayPlugin.ViewModels.DicomMeasure.Tools
{
    public class DicomTraceAreaToolItemViewModel : DicomMeasureItemViewModel
    {
        public DicomTraceAreaToolItemViewModel(DicomTraceAreaToolItem dicomMeasureItem) : base(dicomMeasureItem)
        {
            Description = "Area";
            if (TranslateHelper.CurrentLanguage != "English")
                Explain = TranslateHelper.Translate("TraceArea");
        }
    }
}

/*
 * Empty intermediate base for trace tools; it adds nothing beyond the protected constructor.
 */
using DicomDisplayPlugin.Managers.DicomMeasure.Common;
using DicomDisplayPlugin.Managers.DicomMeasure.Measure.Features;


namespace DicomDisplayPlugin.Managers.DicomMeasure.Measure.ToolItems
{
    public abstract class DicomTraceToolItemBase : DicomMeasureToolItem
    {
        protected DicomTraceToolItemBase() { }
    }
}

/*
 * Tool-bar entry for the annotation eraser: it wraps the given tool item and sets its description,
 * translated explanation text and icon, all keyed by the same "Eraser" name.
 */
using DicomDisplayPlugin.Common.Utilities;
using DicomDisplayPlugin.Managers.DicomMeasure.Annotations;
using Alsaren.IUS.Common.Utilities;

namespace DicomDisplayPlugin.ViewModels.DicomMeasure.Annotations
{
    /// <summary>
    /// 橡皮擦工具ViewModel
    /// </summary>
    public class AnnotationEraserToolItemViewModel : AnnotationToolItemViewModel
    {
        public AnnotationEraserToolItemViewModel(IAnnotationToolItem feature)
            : base(feature)
        {
            Description = "Eraser";
            Explain = TranslateHelper.Translate("Eraser");
            ToolItemIcon = LoadImageHelper.LoadImageBytes("Eraser", true);
        }
    }
}

/*
 * Tool-bar entry for the arrow annotation tool: it wraps the given tool item and sets its
 * description, translated explanation text and icon from the same "Arrow" key.
 */
using DicomDisplayPlugin.Common.Utilities;
using DicomDisplayPlugin.Managers.DicomMeasure.Annotations;
using Alsaren.IUS.Common.Utilities;

namespace DicomDisplayPlugin.ViewModels.DicomMeasure.Annotations
{
    public class AnnotationArrowToolItemViewModel:AnnotationToolItemViewModel
    {
        public AnnotationArrowToolItemViewModel(IAnnotationToolItem feature)
            : base(feature)
        {
            Description = "Arrow";
            Explain = TranslateHelper.Translate("Arrow");
            ToolItemIcon = LoadImageHelper.LoadImageBytes("Arrow", true);
        }
    }
}

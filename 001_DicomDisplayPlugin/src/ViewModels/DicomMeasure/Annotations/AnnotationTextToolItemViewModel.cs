/*
 * Toolbar entry for the text annotation tool, labelled and given an icon under "Pencil". The icon
 * bytes come from the embedded Pencil image and are cached, so later instances reuse the same
 * array. If the resource is missing, ToolItemIcon is null.
 */
using DicomDisplayPlugin.Common.Utilities;
using DicomDisplayPlugin.Managers.DicomMeasure.Annotations.ToolItems;
using Alsaren.IUS.Common.Utilities;

namespace DicomDisplayPlugin.ViewModels.DicomMeasure.Annotations
{
    public class AnnotationTextToolItemViewModel : AnnotationToolItemViewModel
    {
        public AnnotationTextToolItemViewModel(AnnotationTextToolItem feature) : base(feature)
        {
            Description = "Pencil";
            Explain = TranslateHelper.Translate("Pencil");
            ToolItemIcon = LoadImageHelper.LoadImageBytes("Pencil",true);
        }
    }
}

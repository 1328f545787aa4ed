/*
 * Tool-bar entry for the ellipse annotation tool. Unlike the arrow and eraser entries, it sets
 * only Description and assigns no explanation text or icon here.
 */
using DicomDisplayPlugin.Common.Utilities;
using DicomDisplayPlugin.Managers.DicomMeasure.Annotations.ToolItems;
using DicomDisplayPlugin.Managers.DicomMeasure.Features;

namespace DicomDisplayPlugin.ViewModels.DicomMeasure.Annotations
{
    public class AnnotationEllipseToolItemViewModel : AnnotationToolItemViewModel
    {
        public AnnotationEllipseToolItemViewModel(AnnotationEllipseToolItem ellipseToolItem)
            : base(ellipseToolItem)
        {
            Description = "Ellipse";  
        }
    }
}

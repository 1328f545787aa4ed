/*
 * An eraser tool that handles no mouse action itself: Execute accepts every call, null included,
 * and returns true without changing Status or Feature.
 */
using DicomDisplayPlugin.Common.Interfaces;
using DicomDisplayPlugin.Common.Utilities;
using DicomDisplayPlugin.Managers.DicomMeasure.Features;
using DicomDisplayPlugin.Managers.DicomMeasure.RenderSurface;
using System.Windows;

namespace DicomDisplayPlugin.Managers.DicomMeasure.Annotations.ToolItems
{
    public class AnnotationEraserToolItem : AnnotationToolItem
    {
        public override bool Execute(MouseActionArgs args)
        {
            return true;
        }
    }
}

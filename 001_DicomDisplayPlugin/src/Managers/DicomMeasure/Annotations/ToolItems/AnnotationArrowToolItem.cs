/*
 * Mouse tool that draws an arrow annotation with two presses. The first press creates an
 * AnnotationArrowItemFeature with start and end both at the cursor. Each move then drags the end
 * point, and the second press fixes the end and finishes. The tool's state lives in the inherited
 * Status, and every change to it raises DrawingStatusChanged. The arrow is built with this tool's
 * stroke thickness of 2 and the inherited stroke colour.
 */
using DicomDisplayPlugin.Managers.DicomMeasure.Annotations.Features;
using DicomDisplayPlugin.Managers.DicomMeasure.Common;
using DicomDisplayPlugin.Managers.DicomMeasure.Measure.Features;

namespace DicomDisplayPlugin.Managers.DicomMeasure.Annotations.ToolItems
{
    public class AnnotationArrowToolItem : AnnotationToolItem
    {
        public AnnotationArrowToolItem()
        {
            StrokeThickness = 2;
        }
        public override bool Execute(MouseActionArgs args)
        {
            // A null argument returns false and changes no state.
            if (args != null)
            {
                //绘制开始
                if (Status == MeasureDrawingStatus.Finished)
                {
                    // The Waiting block below is a plain if, so a press here runs on into it in
                    // the same call. One press therefore goes from Finished straight to Running
                    // and raises two status changes.
                    switch (args.MouseActionEnum)
                    {
                        case MouseActionEnum.MouseDown:
                            Feature = null;
                            Status = MeasureDrawingStatus.Waiting;
                            break;
                        case MouseActionEnum.MouseUp:
                        case MouseActionEnum.MouseMove:
                            return false;
                        default:
                            break;
                    }

                }
                if (Status == MeasureDrawingStatus.Waiting)
                {
                    switch (args.MouseActionEnum)
                    {
                        case MouseActionEnum.MouseDown:
                            // A feature is reused only when Status was already Waiting with a
                            // feature present; both of its points are then reset to the cursor.
                            if (Feature == null)
                            {
                                Feature = new AnnotationArrowItemFeature(args.MeasureDicomPoint, args.MeasureDicomPoint, StrokeThickness, BorderStroke);
                            }
                            else
                            {
                                ((AnnotationArrowItemFeature)Feature).StartPoint = args.MeasureDicomPoint;
                                ((AnnotationArrowItemFeature)Feature).EndPoint = args.MeasureDicomPoint;
                            }
                            Status = MeasureDrawingStatus.Running;
                            break;
                        case MouseActionEnum.MouseUp:
                        case MouseActionEnum.MouseMove:
                            return false;
                        default:
                            break;
                    }
                }
                // 绘制进行时
                else if (Status == MeasureDrawingStatus.Running)
                {
                    switch (args.MouseActionEnum)
                    {
                        // A release does not finish the arrow, so the end keeps following the
                        // cursor until the next press.
                        case MouseActionEnum.MouseUp:
                            break;
                        case MouseActionEnum.MouseMove:
                            // Each move overwrites EndPoint, so the arrow tracks the cursor while
                            // StartPoint stays at the first press.
                            if (Feature != null)
                            {
                                ((AnnotationArrowItemFeature)Feature).EndPoint = args.MeasureDicomPoint;
                            }
                            break;
                        case MouseActionEnum.MouseDown:
                            if (Feature != null)
                            {
                                ((AnnotationArrowItemFeature)Feature).EndPoint = args.MeasureDicomPoint;
                            }
                            // The position of the final press becomes the end point before the
                            // status turns Finished.
                            Status = MeasureDrawingStatus.Finished;
                            break;
                        default:
                            break;
                    }
                }
                // Any event while Running, and any press in the other states, counts as handled.
                return true;
            }
            return false;
        }
    }
}

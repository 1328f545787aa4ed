/*
 * Drives the drawing of one ellipse annotation from mouse events through the Waiting, Running and
 * Finished states of MeasureDrawingStatus. A first press fixes both corners at the click point,
 * moves drag the end point, and a second press fixes the end point and finishes. The return value
 * is false only for null input and for moves or releases while no ellipse is being drawn; it is
 * true otherwise.
 */
using DicomDisplayPlugin.Managers.DicomMeasure.Annotations.Features;
using DicomDisplayPlugin.Managers.DicomMeasure.Common;

namespace DicomDisplayPlugin.Managers.DicomMeasure.Annotations.ToolItems
{
    public class AnnotationEllipseToolItem : AnnotationToolItem
    {
        public override bool Execute(MouseActionArgs args)
        {
            if (args == null)
            {
                return false;
            }

            // A mouse down while finished clears any previous feature and moves to Waiting, then
            // falls through to the Waiting block below in the same call, so one click both arms
            // and starts the ellipse.
            if (Status == MeasureDrawingStatus.Finished)
            {
                switch (args.MouseActionEnum)
                {
                    case MouseActionEnum.MouseDown:

                        Feature = null;
                        this.Status = MeasureDrawingStatus.Waiting;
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

                        // A null Feature means a fresh ellipse: a press at (10,20) creates one
                        // with start and end both at (10,20). An existing Feature is reused and
                        // collapsed to a zero-size box at the click point.
                        if (Feature == null)
                        {
                            Feature = new AnnotationEllipseItemFeature(args.MeasureDicomPoint, args.MeasureDicomPoint, StrokeThickness, BorderStroke);
                        }
                        else
                        {
                            (this.Feature as AnnotationEllipseItemFeature).StartPoint = args.MeasureDicomPoint;
                            (this.Feature as AnnotationEllipseItemFeature).EndPoint = args.MeasureDicomPoint;
                        }
                        this.Status = MeasureDrawingStatus.Running;

                        break;

                    case MouseActionEnum.MouseUp:
                    case MouseActionEnum.MouseMove:
                        return false;

                    default:
                        break;
                }
            }
            else if (Status == MeasureDrawingStatus.Running)
            {
                // Continuing the example, a move to (40,50) sets the end to (40,50), and a press
                // at (45,55) fixes the end there and finishes. Releasing the button changes
                // nothing, so a drag still needs a second press to finish.
                switch (args.MouseActionEnum)
                {
                    case MouseActionEnum.MouseMove:
                        if (Feature != null)
                        {
                            (this.Feature as AnnotationEllipseItemFeature).EndPoint = args.MeasureDicomPoint;
                        }
                        break;
                    case MouseActionEnum.MouseUp:
                        break;
                    case MouseActionEnum.MouseDown:
                        if (Feature != null)
                        {
                            (this.Feature as AnnotationEllipseItemFeature).EndPoint = args.MeasureDicomPoint;
                        }
                        this.Status = MeasureDrawingStatus.Finished;
                        break;
                    default:
                        break;
                }
            }
            return true;
        }
    }
}

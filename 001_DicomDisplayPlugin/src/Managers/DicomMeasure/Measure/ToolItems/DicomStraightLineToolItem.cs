/*
 * Builds a two-point straight line feature from mouse events. The first click creates the feature
 * with both ends at the click point, moves drag the end point, and the next click fixes the end
 * and returns to Finished. While Finished or Waiting, move and up events return false. A click in
 * Finished sets Feature to null and passes straight into Waiting in the same call. Any non-null
 * event otherwise returns true.
 */
using DicomDisplayPlugin.Managers.DicomMeasure.Common;
using DicomDisplayPlugin.Managers.DicomMeasure.Measure.Features;

namespace DicomDisplayPlugin.Managers.DicomMeasure.Measure.ToolItems
{
    public class DicomStraightLineToolItem : DicomMeasureToolItem
    {
        public override bool Execute(MouseActionArgs args)
        {
            if (args != null)
            {
                if (Status == MeasureDrawingStatus.Finished)
                {
                    switch (args.MouseActionEnum)
                    {
                        case MouseActionEnum.MouseDown:
                            // Clears the last finished line so that Waiting builds a new feature
                            // instead of moving the old one.
                            Feature = null;
                            Status = MeasureDrawingStatus.Waiting;
                            break;
                        case MouseActionEnum.MouseMove:
                            return false;
                        case MouseActionEnum.MouseUp:
                            return false;
                    }
                }
                // This is a plain if, not else if, so the click that just left Finished also
                // creates the line.
                if (Status == MeasureDrawingStatus.Waiting)
                {
                    switch (args.MouseActionEnum)
                    {
                        case MouseActionEnum.MouseDown:
                            // After a click from Finished, Feature is null. If Waiting is entered
                            // with a feature already present, its ends are reset to the click
                            // point instead.
                            if (Feature == null)
                            {
                                Feature = new DicomStraightLineFeature(args.MeasureDicomPoint, args.MeasureDicomPoint);
                            }
                            else
                            {
                                ((DicomStraightLineFeature)Feature).StartPoint = args.MeasureDicomPoint;
                                ((DicomStraightLineFeature)Feature).EndPoint = args.MeasureDicomPoint;
                            }
                            ((DicomStraightLineFeature)Feature).ActivePointIndex = 1;
                            // ActivePointIndex 1, set just above, marks the end point as the one
                            // being dragged until the finishing click sets it to -1.
                            Status = MeasureDrawingStatus.Running;
                            break;
                        case MouseActionEnum.MouseMove:
                            return false;
                        case MouseActionEnum.MouseUp:
                            return false;
                    }
                }
                else if (Status == MeasureDrawingStatus.Running)
                {
                    // Mouse up does nothing here, so a press-drag-release does not finish the
                    // line. Only a second click finishes it.
                    switch (args.MouseActionEnum)
                    {
                        case MouseActionEnum.MouseUp:
                            break;
                        case MouseActionEnum.MouseMove:
                            if (Feature != null)
                            {
                                ((DicomStraightLineFeature)Feature).EndPoint = args.MeasureDicomPoint;
                            }
                            break;
                        case MouseActionEnum.MouseDown:
                            // The finishing click places the end point at the click and clears the
                            // active index. The status moves to Finished even when Feature is
                            // null.
                            if (Feature != null)
                            {
                                ((DicomStraightLineFeature)Feature).EndPoint = args.MeasureDicomPoint;
                                ((DicomStraightLineFeature)Feature).ActivePointIndex = -1;
                            }

                            // 测量结束后，等待下标记一下位置
                            Status = MeasureDrawingStatus.Finished;
                            break;
                    }
                }
                return true;
            }
            // Null args are rejected without any change of state.
            return false;
        }
    }
}

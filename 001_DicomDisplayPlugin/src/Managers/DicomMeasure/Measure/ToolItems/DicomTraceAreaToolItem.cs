/*
 * Records a free-hand traced area. A click creates the feature, and each move while running
 * appends the cursor point. A second click, or coming back near the start once the trace has moved
 * far enough away, ends the trace. The snap switch and threshold are read from the measure
 * manager's settings on every move. Execute returns false for null args and for move and up events
 * while Finished or Waiting, and true otherwise.
 */
using DicomDisplayPlugin.Manager;
using DicomDisplayPlugin.Managers.DicomMeasure.Common;
using DicomDisplayPlugin.Managers.DicomMeasure.Measure.Features;
using System.Linq;

namespace DicomDisplayPlugin.Managers.DicomMeasure.Measure.ToolItems
{
    public class DicomTraceAreaToolItem : DicomTraceToolItemBase
    {
        /// <summary>
        /// Arms the snap to the first point only after the cursor has gone far enough away, so the
        /// trace cannot close right after it starts. The field persists across calls.
        /// </summary>
        private bool _isSmartMove;
        public override bool Execute(MouseActionArgs args)
        {
            if (args != null)
            {
                bool isCount = false;

                // A click in Finished drops the old feature and passes straight into Waiting in
                // the same call.
                if (Status == MeasureDrawingStatus.Finished)
                {
                    switch (args.MouseActionEnum)
                    {
                        case MouseActionEnum.MouseDown:
                            Feature = null;
                            Status = MeasureDrawingStatus.Waiting;
                            break;
                        case MouseActionEnum.MouseMove:
                            return false;
                        case MouseActionEnum.MouseUp:
                            return false;
                    }
                }
                if (Status == MeasureDrawingStatus.Waiting)
                {
                    switch (args.MouseActionEnum)
                    {
                        case MouseActionEnum.MouseDown:
                            if (Feature == null)
                            {
                                // The feature starts with two points, both at the click point, so
                                // the first move already sees a count of 2.
                                Feature = new DicomTraceAreaFeature(args.MeasureDicomPoint, args.MeasureDicomPoint);
                            }
                            ((DicomTraceAreaFeature)Feature).ActivePointIndex = 1;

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
                    switch (args.MouseActionEnum)
                    {
                        case MouseActionEnum.MouseUp:
                            break;
                        case MouseActionEnum.MouseMove:
                            var temp = args.MeasureDicomPoint;

                            if (Feature != null)
                            {
                                // Read on every move, so changes to the settings apply mid-trace.
                                // Snap is off when IsAutoSnap is false or the threshold is 0 or
                                // less.
                                var settings = AppManager.Instance.GetManager<IDicomMeasureManager>();
                                var threshold = settings.MeasurDicomSettings.AutoSnapThreshold;

                                if (settings.MeasurDicomSettings.IsAutoSnap && threshold > 0)
                                {
                                    MeasureDicomPoint firstPoint = ((DicomTraceAreaFeature)Feature).InnerPoints.First();

                                    // Example with threshold 20: the flag arms once the cursor is
                                    // more than 40 from the first point. A later move closer than
                                    // 20 appends the first point itself instead of the cursor
                                    // point and finishes the trace.
                                    var currentOffset = (firstPoint - temp).Length;
                                    //初始化 
                                    if (((DicomTraceAreaFeature)Feature).InnerPoints.Count < 3)
                                    {
                                        // While fewer than 3 points exist, the flag is cleared, so
                                        // every trace starts unarmed.
                                        _isSmartMove = false;
                                    }
                                    if (currentOffset > threshold * 2 && !_isSmartMove)
                                    {
                                        _isSmartMove = true;
                                    }
                                    if (currentOffset < threshold && _isSmartMove)
                                    {
                                        temp = firstPoint;
                                        _isSmartMove = false;
                                        isCount = true;
                                    }
                                }
                                // Each move appends a point rather than replacing the last one, so
                                // the outline keeps the whole cursor path.
                                if (((DicomTraceAreaFeature)Feature).InnerPoints.Count > 0)
                                {
                                    ((DicomTraceAreaFeature)Feature).InnerPoints.Add(temp);
                                }
                            }
                            break;
                        case MouseActionEnum.MouseDown:
                            // A click ends the trace without adding a point.
                            isCount = true;
                            break;
                    }
                }
                if (Status == MeasureDrawingStatus.Running && isCount == true)
                {
                    Status = MeasureDrawingStatus.Finished;
                }
                return true;
            }
            return false;
        }
    }
}

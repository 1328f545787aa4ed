/*
 * Drives an open, three-point angle feature from mouse events through the Finished, Waiting and
 * Running states. The constructor sets MaxPointsCount to 3 and IsClosed to false, and Waiting
 * copies IsClosed onto the new feature. Execute returns false for null args, for move and up
 * events while Finished or Waiting, and for each click that adds a point. In every other case it
 * returns true.
 */
using DicomDisplayPlugin.Managers.DicomMeasure.Common;
using DicomDisplayPlugin.Managers.DicomMeasure.Measure.Features; 

namespace DicomDisplayPlugin.Managers.DicomMeasure.Measure.ToolItems
{
    public class DicomAngleLineToolItem : DicomPolylineToolItem
    {
        /// <summary>
        /// Execute reads both values, so they must be set here before the first event arrives.
        /// </summary>
        public DicomAngleLineToolItem()
        {
            MaxPointsCount = 3;
            IsClosed = false;
        }

        /// <summary>
        /// Finished → Waiting → Running → Finished. A MouseDown in Finished falls straight through to
        /// Waiting in the same call, which creates the feature with both points at the click. Each
        /// further click adds a point and returns false. The click made when the count equals
        /// MaxPointsCount finishes the tool without adding a point.
        /// </summary>
        public override bool Execute(MouseActionArgs args)
        {
            if (args != null)
            {
                // Set only by a click in Running when the point count already equals
                // MaxPointsCount. It is the only path back to Finished.
                bool isCount = false; 

                if (Status == MeasureDrawingStatus.Finished)
                {
                    switch (args.MouseActionEnum)
                    {
                        case MouseActionEnum.MouseDown:
                            // Drops the previous feature so that Waiting builds a fresh one.
                            Feature = null;
                            Status = MeasureDrawingStatus.Waiting;
                            break;
                        case MouseActionEnum.MouseMove:
                            return false;
                        case MouseActionEnum.MouseUp:
                            return false;
                        default:
                            break;
                    }
                }
                // This is a plain if, not else if, so the click that just left Finished also
                // creates the feature in the same call.
                if (Status == MeasureDrawingStatus.Waiting)
                {
                    switch (args.MouseActionEnum)
                    {
                        case MouseActionEnum.MouseDown:
                            if (Feature == null)
                            {
                                // Both points start at the click point. Later moves then drag the
                                // second point.
                                Feature = new DicomAngleLineFeature(args.MeasureDicomPoint, args.MeasureDicomPoint);
                            }
                            ((DicomAngleLineFeature)Feature).ActivePointIndex = 1;
                            ((DicomAngleLineFeature)Feature).IsClosed = IsClosed;
                            Status = MeasureDrawingStatus.Running;
                            break;
                        case MouseActionEnum.MouseMove:
                            return false;
                        case MouseActionEnum.MouseUp:
                            return false;
                        default:
                            break;
                    }
                }
                else if (Status == MeasureDrawingStatus.Running)
                {
                    // Only reached when the call did not pass through Waiting, so the creating
                    // click never adds a point as well.
                    switch (args.MouseActionEnum)
                    {
                        case MouseActionEnum.MouseUp:
                            break;
                        case MouseActionEnum.MouseMove:
                            if (Feature != null)
                            {
                                // A move overwrites the last point so it follows the cursor.
                                // Trace: the first click at A gives [A, A]. Moves drag this to [A,
                                // B], and a click at B appends B to give [A, B, B]. Moves drag the
                                // third point to C. A click at C finds a count of 3, so the angle
                                // finishes as [A, B, C].
                                int count = ((DicomAngleLineFeature)Feature).InnerPoints.Count;
                                if (count > 0)
                                {
                                    ((DicomAngleLineFeature)Feature).InnerPoints[count - 1] = args.MeasureDicomPoint;
                                }
                            }
                            break;
                        case MouseActionEnum.MouseDown:
                            // The count is checked before adding, so the finishing click itself is
                            // not stored.
                            if (Feature != null && ((DicomAngleLineFeature)Feature).InnerPoints.Count == MaxPointsCount)
                            {
                                isCount = true;
                            }
                            if (isCount == false)
                            {
                                ((DicomAngleLineFeature)Feature)?.InnerPoints.Add(args.MeasureDicomPoint);
                                return false;
                            }
                            break;
                    }
                }
                // Running ends only through the max-count click. Move and up events keep the tool
                // running.
                if (Status == MeasureDrawingStatus.Running && isCount == true)
                {
                    Status = MeasureDrawingStatus.Finished;
                }
                return true;
            }
            // Null args are rejected without any change of state.
            return false;

        }
    }
}

/*
 * Drives the two-click drawing of a calibration line as a state machine over mouse actions. The
 * first press starts a line at the cursor, moves drag its end point, and the second press fixes
 * the end and finishes. The resulting DicomStandardLineFeature is added to the manager's feature
 * list on the first press, but DicomMeasureManager gives it no results node and ignores this
 * tool's status changes.
 */
using DicomDisplayPlugin.Managers.DicomMeasure.Common;
using DicomDisplayPlugin.Managers.DicomMeasure.Features;
using DicomDisplayPlugin.Managers.DicomMeasure.Measure.Features;
using DicomDisplayPlugin.Managers.DicomMeasure.Measure.ToolItems;

namespace DicomDisplayPlugin.Managers.DicomMeasure
{
    public class DicomStandardLineToolItem : DicomMeasureToolItem
    {
        /// <summary>
        /// The stroke applied to each line this tool starts.
        /// </summary>
        private readonly string _border;

        public DicomStandardLineToolItem()
        {
            _border = "#76EE00";
        }

        #region Implementation of IDicomToolItem

        /// <summary>
        /// Returns false for null args and for moves or releases while Finished or Waiting. Every
        /// other handled action returns true, including a release while Running that changes
        /// nothing.
        /// </summary>
        public override bool Execute(MouseActionArgs args)
        {
            if (args != null)
            {
                if (this.Status == MeasureDrawingStatus.Finished)
                {
                    switch (args.MouseActionEnum)
                    {
                        // A press after a finished line drops the old feature and sets Waiting.
                        // Because the next block is a plain if, this call then handles it, so one
                        // click starts a new line.
                        case MouseActionEnum.MouseDown:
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

                if (Status == MeasureDrawingStatus.Waiting)
                {
                    switch (args.MouseActionEnum)
                    {
                        case MouseActionEnum.MouseDown:
                            // Both points start at the click, and a feature left over from an
                            // earlier Waiting state is reused instead of replaced.
                            // ActivePointIndex 1 marks the end point as the one being dragged.
                            if (Feature == null)
                            {
                                Feature = new DicomStandardLineFeature(args.MeasureDicomPoint, args.MeasureDicomPoint);
                            }
                            else
                            {
                                ((DicomStandardLineFeature)Feature).StartPoint = args.MeasureDicomPoint;
                                ((DicomStandardLineFeature)Feature).EndPoint = args.MeasureDicomPoint;
                            }
                            ((DicomStandardLineFeature)Feature).ActivePointIndex = 1;
                            ((DicomStandardLineFeature)Feature).BorderStroke = _border;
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
                    switch (args.MouseActionEnum)
                    {
                        case MouseActionEnum.MouseDown:
                            // The second press pins the end point and sets the active index to -1
                            // before finishing. The manager does not add the feature again,
                            // because the status is no longer Running.
                            if (Feature != null)
                            {
                                ((DicomStandardLineFeature)Feature).EndPoint = args.MeasureDicomPoint;
                                ((DicomStandardLineFeature)Feature).ActivePointIndex = -1;
                            }

                            Status = MeasureDrawingStatus.Finished;
                            break;
                        case MouseActionEnum.MouseMove:
                            if (Feature != null)
                            {
                                ((DicomStandardLineFeature)Feature).EndPoint = args.MeasureDicomPoint;
                            }

                            break;
                        case MouseActionEnum.MouseUp:
                            break;
                        default:
                            break;
                    }
                }

                return true;
            }

            return false;
        }

        #endregion
    }
}

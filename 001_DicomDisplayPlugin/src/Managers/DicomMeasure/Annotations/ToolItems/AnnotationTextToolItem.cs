/*
 * Places text annotation boxes from mouse presses. A press in Waiting creates an
 * AnnotationTextItemFeature with a fixed 50 by 30 box at the click point and moves to Running,
 * where the box stays while its text is edited. The tool subscribes to the feature's
 * IsEditingChanged and moves to Finished once editing ends, so the next press starts a new box.
 * There is no Running block, so in Running a press affects the tool only through the editing check
 * at the top.
 */
using DicomDisplayPlugin.Managers.DicomMeasure.Annotations.Features;
using DicomDisplayPlugin.Managers.DicomMeasure.Common;
using System;

namespace DicomDisplayPlugin.Managers.DicomMeasure.Annotations.ToolItems
{
    public class AnnotationTextToolItem : AnnotationToolItem
    {
        public string FontFamily { get; set; }
        public int FontSize { get; set; }
        public string FontWeight { get; set; }
        public string Text { get; set; }
        public string Foreground { get; set; }


        /// <summary>
        /// Added to the click point's X and Y to give the box's far corner.
        /// </summary>
        private double defaultTextWidth = 50;
        private double defaultTextHeight = 30;

        /// <summary>
        /// Corner of the current box, kept so that a reused Feature can be reset to it.
        /// </summary>
        private MeasureDicomPoint _startPoint;

        public AnnotationTextToolItem()
        {
            FontSize = 14;
            Text = string.Empty;
        }

        public override bool Execute(MouseActionArgs args)
        {
            if (args == null)
            {
                return false;
            }

            if(Feature != null)
            {
                if(Feature is AnnotationTextItemFeature textItem)
                {
                    // Setting IsEditing to false raises IsEditingChanged while the handler is
                    // still attached, so the handler sets Status to Finished before it is removed.
                    // The Finished block below then turns this same press into a new box: with a
                    // box being edited, a press at (100,200) ends that edit and creates a box from
                    // (100,200) to (150,230).
                    if(textItem.IsEditing && args.MouseActionEnum == MouseActionEnum.MouseDown)
                    {
                        textItem.IsEditing = false;
                        textItem.IsEditingChanged -= AnnotationTextToolItem_IsEditingChanged;
                    }
                }
            }

            // As with the ellipse, a press in Finished moves to Waiting and is handled again by the
            // Waiting block in the same call.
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

                        // A reused Feature is reset to the stored _startPoint, not to this click's
                        // point.
                        if (Feature == null)
                        {
                            _startPoint = args.MeasureDicomPoint;
                            Feature = new AnnotationTextItemFeature(this._startPoint, new MeasureDicomPoint(this._startPoint.X + defaultTextWidth, this._startPoint.Y + defaultTextHeight), StrokeThickness, BorderStroke);
                            (this.Feature as AnnotationTextItemFeature).IsEditingChanged += AnnotationTextToolItem_IsEditingChanged;
                        }
                        else
                        {
                            (this.Feature as AnnotationTextItemFeature).StartPoint = _startPoint;
                            (this.Feature as AnnotationTextItemFeature).EndPoint = new MeasureDicomPoint(this._startPoint.X + defaultTextWidth, this._startPoint.Y + defaultTextHeight);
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
            return true;
        }

        /// <summary>
        /// Only the change to not editing finishes the tool; setting IsEditing back to true leaves
        /// Status as it is.
        /// </summary>
        private void AnnotationTextToolItem_IsEditingChanged(object sender, EventArgs e)
        {
            if(sender is AnnotationTextItemFeature textItem)
            {
                if(!textItem.IsEditing)
                {
                    this.Status = MeasureDrawingStatus.Finished;
                }
            }
        }
    }
}

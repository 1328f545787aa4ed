/*
 * Supplies the shared base for measurement tools: subclasses implement Execute to handle a mouse
 * action and report their drawing state through Status, whose changes reach listeners as
 * DrawingStatusChanged. Two small event argument types carry a single object or double value fixed
 * at construction.
 */
using DicomDisplayPlugin.Managers.DicomMeasure.Common;
using System;

namespace DicomDisplayPlugin.Managers.DicomMeasure
{
    public abstract class DicomMeasureToolItem : IDicomToolItem
    {
        private MeasureDrawingStatus _status;

        public event EventHandler<MeasureDrawingStatus> DrawingStatusChanged;

        public MeasureDrawingStatus Status
        {
            get => _status;
            set
            {
                // The event is raised only when the status really changes, and it carries the new
                // status.
                if (_status != value)
                {
                    _status = value;
                    OnDrawingStatusChanged(_status);
                }
            }
        }

        public IDicomItemFeature Feature { get; set; }

        public abstract bool Execute(MouseActionArgs args);

        protected virtual void OnDrawingStatusChanged(MeasureDrawingStatus e)
        {
            this.DrawingStatusChanged?.Invoke(this, e);
        }
    }

    public class ObjectValueChangedArgs : EventArgs
    {
        public object Value { get; }
        public ObjectValueChangedArgs(object value)
        {
            this.Value = value;
        }

    }

    public class DoubleValueChangedArgs : EventArgs
    {
        public double Value { get; }
        public DoubleValueChangedArgs(double value)
        {
            this.Value = value;
        }
    }
}

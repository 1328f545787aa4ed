/*
 * Base for annotation drawing tools. It holds the stroke settings (thickness 1 and a stroke colour
 * string) that subclasses pass into new features, the feature being built, and a drawing status.
 * Subclasses implement Execute as a state machine that takes one mouse event per call and moves
 * through states by assigning Status.
 */
using DicomDisplayPlugin.Common.Interfaces;
using DicomDisplayPlugin.Managers.DicomMeasure.Common;
using System;
using System.Collections.Generic;

namespace DicomDisplayPlugin.Managers.DicomMeasure.Annotations
{
    public abstract class AnnotationToolItem : IAnnotationToolItem
    {
        private MeasureDrawingStatus _status;

        public event EventHandler<MeasureDrawingStatus> DrawingStatusChanged;
        public MeasureDrawingStatus Status
        {
            get { return _status; }
            set
            {
                // Assigning the same status does nothing; only a real change stores the value and
                // raises DrawingStatusChanged with it.
                if (_status != value)
                {
                    _status = value;
                    OnDrawingStatusChanged(_status);
                }
            }
        }

        public double StrokeThickness { get; set; }
        public string BorderStroke { get; set; }
        public IReadOnlyList<string> DisplayColors { get; }

        public DisplayItemSize DisplaySize { get; set; }
        public IDicomItemFeature Feature { get; set; }
        protected AnnotationToolItem()
        {
            StrokeThickness = 1;
            BorderStroke = "#FFFF00";
        }

        protected virtual void OnDrawingStatusChanged(MeasureDrawingStatus e)
        {
            DrawingStatusChanged?.Invoke(this, e);
        }
        public abstract bool Execute(MouseActionArgs args);
    }
}

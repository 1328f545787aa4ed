/*
 * Tracks the eraser tool's selection and mouse position, raising ValueChanged when the selection
 * flips and MeasureDicomPointChanged when the mouse point changes.
 */
using DicomDisplayPlugin.Managers.DicomMeasure.Common;
using System;

namespace DicomDisplayPlugin.Managers.DicomMeasure
{
    /// <summary>
    /// 橡皮擦功能项
    /// item of eraser feature
    /// </summary>
    public class DicomMeasureEraserFeature : IDicomMeasureAuxiliaryItem
    {
        private bool _isSelected;

        public event EventHandler ValueChanged;

        /// <summary>
        /// CursorSize, AuxiliaryType and CurrentVisualAreaRegion have no setter and nothing here
        /// assigns them, so they keep their type's default values; CursorSizeType and CursorType
        /// store whatever is assigned without raising any event.
        /// </summary>
        public int CursorSize { get; }
        public DicomAuxiliarySize CursorSizeType { get; set; }
        public DicomCursorTypeEnum CursorType { get; set; }

        private MeasureDicomPoint _mouseLocation;
        public MeasureDicomPoint MouseLocation
        {
            get => _mouseLocation;
            set
            {
                // Only a different point is stored and forwarded to MeasureDicomPointChanged
                // listeners.
                if (_mouseLocation != value)
                {
                    _mouseLocation = value;
                    OnMeasureDicomPointChanged(_mouseLocation);
                }
            }
        }
        public DicomAuxiliaryType AuxiliaryType { get; }
        public MeasureDicomRect CurrentVisualAreaRegion { get; }

        public event EventHandler<MeasureDicomPoint> MeasureDicomPointChanged;

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // Assigning the current selection again raises nothing.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnValueChanged();
                }
            }
        }

        public DicomMeasureEraserFeature()
        {

        }

        protected virtual void OnValueChanged()
        {
            this.ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnMeasureDicomPointChanged(MeasureDicomPoint e)
        {
            this.MeasureDicomPointChanged?.Invoke(this, e);
        }
    }
}

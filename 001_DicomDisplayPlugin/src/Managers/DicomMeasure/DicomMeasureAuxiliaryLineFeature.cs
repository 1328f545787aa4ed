/*
 * Holds the cursor state used while drawing measurements: size, cursor shape, auxiliary marker
 * type, visible region and mouse position. It announces changes through two events. Size and
 * cursor shape come from the settings object at construction, and are copied again whenever that
 * object raises SettingValueChanged. Changes to size, shape, marker type or region raise
 * ValueChanged. Mouse moves raise MeasureDicomPointChanged with the new point, so listeners can
 * follow the pointer separately from the other state changes.
 */
using DicomDisplayPlugin.Managers.DicomMeasure.Common;
using System;

namespace DicomDisplayPlugin.Managers.DicomMeasure
{
    /// <summary>
    /// 光标功能项
    /// item of cursor feature
    /// </summary>
    public class DicomMeasureAuxiliaryLineFeature : IDicomMeasureAuxiliaryItem
    {
        private DicomCursorTypeEnum _cursorType;
        private int _inCursorSize;
        private DicomAuxiliaryType _auxiliaryType;
        private MeasureDicomRect _currentVisualAreaRegion;
        private MeasureDicomPoint _mouseLocation;
        private DicomAuxiliarySize _cursorSizeType;
        private readonly IMeasurDicomSettings _settings;

        public int CursorSize { get => _inCursorSize;
            // Only SetCursorSize assigns this, and ValueChanged fires only when the number
            // actually differs.
            private set
            {
                if (_inCursorSize != value)
                {
                    _inCursorSize = value;
                    OnValueChanged();
                }
            }
        }
        public DicomAuxiliarySize CursorSizeType { get => _cursorSizeType;
            // The type is stored even when SetCursorSize does not recognise it; CursorSize then
            // keeps its previous value.
            set
            {
                _cursorSizeType = value;
                SetCursorSize(_cursorSizeType);
            }
        }
        public MeasureDicomPoint MouseLocation
        {
            get => _mouseLocation;
            set
            {
                // An equal point raises nothing, so repeated reports of the same position do not
                // repeat MeasureDicomPointChanged.
                if (_mouseLocation != value)
                {
                    _mouseLocation = value;
                    OnMeasureDicomPointChanged(_mouseLocation);
                }
            }
        }

        public DicomCursorTypeEnum CursorType { get => _cursorType;
            // This setter and the next two raise ValueChanged on every assignment, even when the
            // new value equals the old one.
            set
            {
                _cursorType = value;
                OnValueChanged();
            }
        }

        public DicomAuxiliaryType AuxiliaryType { get => _auxiliaryType;
            set
            {
                _auxiliaryType = value;
                OnValueChanged();
            }
        }

        public MeasureDicomRect CurrentVisualAreaRegion { get => _currentVisualAreaRegion;
            set
            {
                _currentVisualAreaRegion = value;
                OnValueChanged();
            }
        }

        public event EventHandler ValueChanged;
        public event EventHandler<MeasureDicomPoint> MeasureDicomPointChanged;

        public DicomMeasureAuxiliaryLineFeature(IMeasurDicomSettings settings)
        {
            this._settings = settings;
            CursorSizeType = settings.ShapeCursorSize;
            CursorType = settings.CursorType;
            AuxiliaryType = DicomAuxiliaryType.SmallCross;
            CurrentVisualAreaRegion = new MeasureDicomRect(0, 0, 1, 1);
            // Subscribed after the initial values are set; no event handler can be attached yet
            // when those assignments raise ValueChanged.
            settings.SettingValueChanged += MeasurDicomSettings_SettingValueChanged;
        }

        /// <summary>
        /// 设置光标尺寸
        /// </summary>
        /// <param name="sizeEnum"></param>
        private void SetCursorSize(DicomAuxiliarySize sizeEnum)
        {
            // Each option maps to half its nominal size, e.g. Size24 gives 12 and Size10 gives 5;
            // any other value leaves CursorSize as it was, which is 0 on a new instance.
            switch (sizeEnum)
            {
                case DicomAuxiliarySize.Size10:
                    CursorSize = 5;
                    break;
                case DicomAuxiliarySize.Size16:
                    CursorSize = 8;
                    break;
                case DicomAuxiliarySize.Size24:
                    CursorSize = 12;
                    break;
                case DicomAuxiliarySize.Size32:
                    CursorSize = 16;
                    break;
                default:
                    break;
            }
        }

        protected virtual void OnValueChanged()
        {
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        private void MeasurDicomSettings_SettingValueChanged(object sender, EventArgs e)
        {
            // Going through CursorSizeType recomputes CursorSize; CursorType raises ValueChanged
            // even when it did not change.
            this.CursorSizeType = _settings.ShapeCursorSize;
            this.CursorType = _settings.CursorType;
        }

        protected virtual void OnMeasureDicomPointChanged(MeasureDicomPoint e)
        {
            this.MeasureDicomPointChanged?.Invoke(this, e);
        }
    }
}

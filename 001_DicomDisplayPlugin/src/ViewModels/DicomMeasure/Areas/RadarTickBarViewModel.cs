/*
 * Holds the ruler's bindable state (label, length, location and height) and decides its
 * visibility. It starts hidden. Becoming active attaches handlers to the standard line's
 * pixel-spacing-needed event and to the measure settings, and becoming inactive hides it and
 * detaches them. While active, the ruler shows only when the standard-line setting is on and no
 * pixel spacing still needs to be set.
 */
using System;
using DicomDisplayPlugin.Manager;
using DicomDisplayPlugin.Managers.DicomMeasure;

namespace DicomDisplayPlugin.ViewModels.DicomMeasure.Areas
{
    using Alsaren.IUS.Common.Client.ViewModels;

    /// <summary>
    /// 标尺ViewModel
    /// </summary>
    public class RadarTickBarViewModel : ViewModel
    {
        private string _tickBarLabel;//标签显示名称
        private double _length;//标尺属性Length
        private MeasureDicomPoint _location;//标尺属性Location
        private double _height;//标尺属性Height
        private readonly IDicomMeasureManager _dicomMeasureManager;//Dicom测量管理类
        private bool _isActive; // 激活/未激活

        public string TickBarLabel
        {
            get { return _tickBarLabel; }
            set
            {
                _tickBarLabel = value;
                OnPropertyChanged(() => TickBarLabel);
            }
        }

        /// <summary>
        /// 尺子长度
        /// </summary>
        public double Length
        {
            get { return _length; }
            set
            {
                _length = value;
                OnPropertyChanged(() => Length);
            }
        }

        /// <summary>
        /// 尺子位置
        /// </summary>
        public MeasureDicomPoint Location
        {
            get { return _location; }
            set
            {
                _location = value;
                OnPropertyChanged(() => Location);
            }
        }

        /// <summary>
        /// 尺子高度
        /// </summary>
        public double Height
        {
            get { return _height; }
            set
            {
                _height = value;
                OnPropertyChanged(() => Height);
            }
        }

        /// <summary>
        /// 激活、未激活
        /// </summary>
        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                // Because of this guard, assigning the same value again neither re-runs
                // OnActiveChanged nor attaches a handler twice. OnActiveChanged runs before the
                // property change is raised.
                if (_isActive != value)
                {
                    _isActive = value;
                    OnActiveChanged();
                    OnPropertyChanged(() => IsActive);
                }
            }
        }
         
        /// <summary>
        /// RadarTickBarViewModel
        /// </summary>
        public RadarTickBarViewModel()
        {
            // The ruler stays hidden from construction until a handler or the owning area makes it
            // visible.
            IsVisible = false;

            _dicomMeasureManager = AppManager.Instance.GetManager<IDicomMeasureManager>();
        }

        private void OnIsNeedSetPixelSpacingChanged(object sender, EventArgs e)
        {
            // For example, while active with ShowStandardLine on, the ruler is hidden while
            // spacing is still needed and visible once it is set. With the setting off, or while
            // inactive, it is hidden.
            if (_isActive && _dicomMeasureManager.MeasurDicomSettings.ShowStandardLine)
            {
                IsVisible = !_dicomMeasureManager.StandardLine.IsNeedSetPixelSpacing;
            }
            else
            {
                IsVisible = false;
            }
        }

        private void OnSettingValueChanged(object sender, EventArgs e)
        {
            // While spacing is still needed, setting changes leave visibility as it is. Otherwise
            // visibility follows ShowStandardLine.
            if (!_dicomMeasureManager.StandardLine.IsNeedSetPixelSpacing)
            {
               IsVisible = _dicomMeasureManager.MeasurDicomSettings.ShowStandardLine;
            }
        }

        private void OnActiveChanged()
        {
            if (_isActive)
            {
                // Both handlers are attached only when a standard line exists, so without one
                // neither visibility handler runs while active.
                if (_dicomMeasureManager.StandardLine != null)
                {
                    _dicomMeasureManager.StandardLine.IsNeedSetPixelSpacingChanged += OnIsNeedSetPixelSpacingChanged;
                    _dicomMeasureManager.MeasurDicomSettings.SettingValueChanged += OnSettingValueChanged;
                }
            }
            else
            {
                IsVisible = false;

                if (_dicomMeasureManager.StandardLine != null)
                    _dicomMeasureManager.StandardLine.IsNeedSetPixelSpacingChanged -= OnIsNeedSetPixelSpacingChanged;
                // The settings handler is removed whether or not StandardLine exists. Removing one
                // that was never attached does nothing.
                _dicomMeasureManager.MeasurDicomSettings.SettingValueChanged -= OnSettingValueChanged;
            }
        }

        protected override void DoDispose()
        {
            // Detaches both handlers again at disposal, which covers a ruler that is still active.
            _dicomMeasureManager.MeasurDicomSettings.SettingValueChanged -= OnSettingValueChanged;
            if (_dicomMeasureManager.StandardLine != null)
                _dicomMeasureManager.StandardLine.IsNeedSetPixelSpacingChanged -= OnIsNeedSetPixelSpacingChanged;
            base.DoDispose();
        }

    }
}

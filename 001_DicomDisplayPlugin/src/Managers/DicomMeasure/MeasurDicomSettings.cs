/*
 * Holds the measurement display settings. Auto-snap on, snap threshold 20 and brief annotation on
 * are fixed in the constructor. The other settings are read from the system setting manager, which
 * the constructor fetches from AppManager before it calls RefreshSettings. RefreshSettings looks
 * each parameter up by the property's own name through nameof, so renaming a property changes
 * which setting it reads. A missing or unparsable parameter falls back to a fixed default. Every
 * refresh ends by raising SettingValueChanged, even when no value changed.
 */
using DicomDisplayPlugin.Common.Utilities;
using DicomDisplayPlugin.Manager;
using DicomDisplayPlugin.Managers.DicomMeasure.Common;

using Alsaren.IUS.Common.Setting;
using Alsaren.IUS.Common.Setting.ConfigModel.Parameters;
using System;

namespace DicomDisplayPlugin.Managers.DicomMeasure
{
    /// <summary>
    /// DICOM测量设置
    /// </summary>
    public class MeasurDicomSettings : IMeasurDicomSettings
    {
        private readonly ISystemSettingManager _systemSettingManager;

        public event EventHandler SettingValueChanged;
        /// <summary>
        /// 是否自动吸附
        /// </summary>
        public bool IsAutoSnap { get; }
        /// <summary>
        /// 吸附阈值
        /// </summary>
        public double AutoSnapThreshold { get; }
        /// <summary>
        /// 是否显示简略测量结果
        /// </summary>
        public bool ShowBriefAnnotation { get; }

        /// <summary>
        /// 鼠标样式
        /// </summary>
        public DicomCursorTypeEnum CursorType { get; private set; }
        /// <summary>
        /// 辅助线大小:ShperCursorSize
        /// </summary>
        public DicomAuxiliarySize ShapeCursorSize { get; private set; }
        /// <summary>
        /// 对话框显示
        /// </summary>
        public bool ShowResultWindow { get; private set; }
        /// <summary>
        /// 对话框显示位置
        /// </summary>
        public AnnotationLocationEnum ShowResultLocation { get; private set; }
        /// <summary>
        /// 对话框字体大小
        /// </summary>
        public int ShowResultFontSize { get; private set; }
        /// <summary>
        /// 测量标注字体大小
        /// </summary>
        public int AnnotationFontSize { get; private set; }

        /// <summary>
        /// 显示辅助线
        /// </summary>
        public bool ShowCursorLine { get; private set; }
        /// <summary>
        /// 保持测量线
        /// </summary>
        public bool HoldMeasureLine { get; private set; }

        /// <summary>
        /// 显示标准线
        /// </summary>
        public bool ShowStandardLine { get; private set; }

        public MeasurDicomSettings()
        {
            // Must be assigned before RefreshSettings runs, because every lookup there goes
            // through this manager.
            _systemSettingManager = AppManager.Instance.GetManager<ISystemSettingManager>();
            IsAutoSnap = true;

            // DICOM简要测量显示状态
            ShowBriefAnnotation = true;

            AutoSnapThreshold = 20d;

            // Runs inside the constructor, before any handler can be attached, so the first
            // SettingValueChanged reaches no one.
            RefreshSettings();
        }
        public void RefreshSettings()
        {
            // 鼠标样式
            EnumStringParameter cursorTypeparameter = _systemSettingManager.GetParameter<EnumStringParameter>(nameof(CursorType));
            // The stored text is parsed as a DicomCursorTypeEnum member. A missing parameter or
            // text that does not parse gives CursorType1Icon.
            if (cursorTypeparameter != null && Enum.TryParse(cursorTypeparameter.Value, out DicomCursorTypeEnum cursorTypeValue))
            {
                CursorType = cursorTypeValue;
            }
            else
            {
                CursorType = DicomCursorTypeEnum.CursorType1Icon;//默认样式
            }

            // 辅助线大小
            EnumStringParameter shapeCursorSizeparameter = _systemSettingManager.GetParameter<EnumStringParameter>(nameof(ShapeCursorSize));
            if (shapeCursorSizeparameter != null)
            {
                // The stored text is compared against the description of Size16, Size24 and Size32
                // in turn, and any other text leaves Size10. For example, text equal to Size24's
                // description fails the first check, matches the second, fails the third, and
                // gives Size24.
                DicomAuxiliarySize shapeCursorSizeValue = DicomAuxiliarySize.Size10;

                if (shapeCursorSizeparameter.Value == UtilityHelper.GetDescription(DicomAuxiliarySize.Size16))
                {
                    shapeCursorSizeValue = DicomAuxiliarySize.Size16;
                }

                if (shapeCursorSizeparameter.Value == UtilityHelper.GetDescription(DicomAuxiliarySize.Size24))
                {
                    shapeCursorSizeValue = DicomAuxiliarySize.Size24;
                }

                if (shapeCursorSizeparameter.Value == UtilityHelper.GetDescription(DicomAuxiliarySize.Size32))
                {
                    shapeCursorSizeValue = DicomAuxiliarySize.Size32;
                }
                ShapeCursorSize = shapeCursorSizeValue;

            }
            else
            {
                ShapeCursorSize = DicomAuxiliarySize.Size10;//默认大小
            }

            //对话框显示
            BoolParameter showResultWindowparameter = _systemSettingManager.GetParameter<BoolParameter>(nameof(ShowResultWindow));
            if (showResultWindowparameter != null)
            {
                ShowResultWindow = showResultWindowparameter.Value;
            }
            else
            {
                //默认 显示
                ShowResultWindow = true;
            }

            //对话框字体大小
            EnumStringParameter showResultFontSizeparameter = _systemSettingManager.GetParameter<EnumStringParameter>(nameof(ShowResultFontSize));
            // The font size comes from an enum-string parameter whose text is parsed as an
            // integer. For example, "20" gives 20, while non-numeric text or a missing parameter
            // gives 18.
            if (showResultFontSizeparameter != null && int.TryParse(showResultFontSizeparameter.Value, out var resultFontSize))
            {
                ShowResultFontSize = resultFontSize;
            }
            else
            {
                //默认18号字体
                ShowResultFontSize = 18;
            }

            //对话框显示位置
            EnumStringParameter showResultLocationparameter = _systemSettingManager.GetParameter<EnumStringParameter>(nameof(ShowResultLocation));
            // Parsed the same way as the cursor type. Anything that fails falls back to TopLeft.
            if (showResultLocationparameter != null && Enum.TryParse(showResultLocationparameter.Value, out AnnotationLocationEnum showResultLocationvalue))
            {
                ShowResultLocation = showResultLocationvalue;
            }
            else
            {
                ShowResultLocation = AnnotationLocationEnum.TopLeft;//默认左上
            }

            //测量标注字体大小
            EnumStringParameter AnnotationFontSizeparameter = _systemSettingManager.GetParameter<EnumStringParameter>(nameof(AnnotationFontSize));
            if (AnnotationFontSizeparameter != null && int.TryParse(AnnotationFontSizeparameter.Value, out var annotationFontSizeValue))
            {
                AnnotationFontSize = annotationFontSizeValue;
            }
            else
            {
                //默认18号字体
                AnnotationFontSize = 18;
            }

            // 辅助线
            BoolParameter showCursorLineparameter = _systemSettingManager.GetParameter<BoolParameter>(nameof(ShowCursorLine));
            if (showCursorLineparameter != null)
            {
                ShowCursorLine = showCursorLineparameter.Value;
            }
            else
            {
                //默认 显示
                ShowCursorLine = true;
            }
            // 测量线优先
            BoolParameter holdMeasureLineparameter = _systemSettingManager.GetParameter<BoolParameter>(nameof(HoldMeasureLine));
            if (holdMeasureLineparameter != null)
            {
                HoldMeasureLine = holdMeasureLineparameter.Value;
            }
            else
            {
                //默认 显示
                HoldMeasureLine = true;
            }
            // 标准线显示
            BoolParameter showStandardLineparameter = _systemSettingManager.GetParameter<BoolParameter>(nameof(ShowStandardLine));
            if (showStandardLineparameter != null)
            {
                ShowStandardLine = showStandardLineparameter.Value;
            }
            else
            {
                //默认 显示
                ShowStandardLine = true;
            }
            // Raised only after every property has been assigned, so handlers read a complete set
            // of values.
            OnSettingValueChanged();
        }
        protected virtual void OnSettingValueChanged()
        {
            SettingValueChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}

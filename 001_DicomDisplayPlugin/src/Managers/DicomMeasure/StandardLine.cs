/*
 * Keeps a reference line of fixed physical length (40 mm) and its length in pixels for the current
 * image. SetPixelSpacingFromImageData takes the pixel spacing from locally stored measure info for
 * the exam first, then from the Pixel Spacing tag, then from the physical delta tags.
 * SetPixelSpacing turns that spacing into a pixel length and a length in the current unit.
 * IsValueChanged fires on unit, enabled and spacing changes. IsNeedSetPixelSpacingChanged fires on
 * every assignment, even of the same value.
 */
using DicomDisplayPlugin.Manager;
using DicomDisplayPlugin.Managers.DicomMeasure;
using DicomDisplayPlugin.Managers.DicomMeasure.Common;
using DisplayPlugin.Managers.Interfaces.Data;
using System;
using System.Linq;
using Alsaren.miviVel.Common.Vid2;

namespace DicomDisplayPlugin.Managers.DicomMeasure
{
    /// <summary>
    /// 标准线，取代标尺
    /// </summary>
    public class StandardLine
    {
        private bool _enabled;
        private MearsureUnit _mearsureUnit;
        private double _currentPhysicsLength;
        private PixelSpacing _currentPixelSpacing;
        private bool _isNeedSetPixelSpacing = false;

        public static double DefaultPhysicsLength => 40;

        /// <summary>
        /// Stored in millimetres, while the property reads and writes in the current unit. For
        /// example, with unit cm, setting 4 stores 40 and reading returns 4. A unit other than mm
        /// or cm stores 0.
        /// </summary>
        private double _lastInputPhysicsLength = DefaultPhysicsLength;

        internal double LastInputPhysicsLength
        {
            get => GetLengthWithUnit(_lastInputPhysicsLength);
            set => _lastInputPhysicsLength = GetMillimeters(value, MearsureUnit);
        }


        public string Name { get; set; }
        public double StrokeThickness { get; set; }


        public MearsureUnit MearsureUnit
        {
            get => _mearsureUnit;
            set
            {
                // When the unit changes, the shown length is recomputed from the 40 mm default,
                // but only once a spacing has been set. For example, switching to cm gives 4. The
                // pixel length is unchanged because the physical size is the same.
                if (_mearsureUnit != value)
                {
                    _mearsureUnit = value;
                    if (CurrentPixelSpacing != null)
                        CurrentPhysicsLength = GetLengthWithUnit(DefaultPhysicsLength);
                    OnValueChanged();
                }
            }
        }
        //readonly
        public double CurrentPhysicsLength
        {
            get => _currentPhysicsLength;
            private set
            {
                // Assigning this raises no event. Listeners learn of it through the unit or
                // spacing change that accompanies it.
                if (_currentPhysicsLength != value)
                {
                    _currentPhysicsLength = value;
                }
            }
        }
        //readonly
        public PixelSpacing CurrentPixelSpacing
        {
            get => _currentPixelSpacing;
            private set
            {
                _currentPixelSpacing = value;
                OnValueChanged();
            }
        }
        public bool IsNeedSetPixelSpacing
        {
            get => _isNeedSetPixelSpacing;
            set
            {
                // There is no equality check, so every assignment notifies listeners.
                _isNeedSetPixelSpacing = value;
                OnIsNeedSetPixelSpacingChanged();
            }
        }
        //readonly
        public double CurrentPixelLength { get; private set; }


        public bool Enabled
        {
            get => _enabled;
            set
            {
                if (_enabled != value)
                {
                    _enabled = value;
                    OnValueChanged();
                }
            }
        }
        /// <summary>
        /// Stores the value as given. SetPixelSpacing is the caller that derives it from the
        /// spacing.
        /// </summary>
        public void SetPixelLength(double length)
        {
            CurrentPixelLength = length;
        }
        public event EventHandler IsValueChanged;

        public event EventHandler IsNeedSetPixelSpacingChanged;

        #region Method    
        public void SetPixelSpacingFromImageData(VidExamData examData, byte[] extendedDatabytes)
        {
            var extendedData = VidExtendedData.FromBytes(extendedDatabytes);
            // A null examData passes a null id. When stored local data is found, it takes
            // precedence over the image tags.
            var localData = AppManager.Instance.GetManager<IDicomLocalDataManager>().Get<ILocalDisplayPluginMeasureInfo>(examData?.Id);

            if (localData != null)
            {
                SetPixelSpacing(new PixelSpacing(localData.PhysicalDeltaX, localData.PhysicalDeltaY));
                IsNeedSetPixelSpacing = false;
                return;
            }
            else if (extendedData != null)
            { //标尺只跟着胶片走，不跟着图像走
                // Starts at 1 by 1. A spacing that keeps a default 1 fails the range check below.
                PixelSpacing pixelSpacing = new PixelSpacing();
                // The Pixel Spacing tag holds two backslash-separated numbers; the first (row spacing)
                // goes to Y and the second (column spacing) to X. A part that does not parse keeps the default of 1, which
                // then fails the range check below.
                var pixelSpacingObj = GetVidValueByTag(DicomTagPixelSpacing, extendedData);
                if (pixelSpacingObj != null)
                {
                    var values = pixelSpacingObj.GetValue().ToString().Split('\\');
                    if (values.Length > 1)
                    {
                        if (double.TryParse(values[1], out double pixelDeltaX))
                        {
                            pixelSpacing.PhysicalDeltaX = pixelDeltaX;
                        }
                        if (double.TryParse(values[0], out double pixelDeltaY))
                        {
                            pixelSpacing.PhysicalDeltaY = pixelDeltaY;
                        }
                    }
                }
                else
                {
                    // Used only when the Pixel Spacing tag is absent.
                    pixelSpacing.PhysicalDeltaX = GetPhysicalDeltaX(extendedData);
                    pixelSpacing.PhysicalDeltaY = GetPhysicalDeltaY(extendedData);
                }

                // Accepted only when both values lie strictly between 0 and 1 mm. For example, 0.2
                // by 0.2 is accepted, but 1 from a missing or failed value is rejected.
                if (pixelSpacing.PhysicalDeltaX > 0 && pixelSpacing.PhysicalDeltaX < 1 && pixelSpacing.PhysicalDeltaY > 0 && pixelSpacing.PhysicalDeltaY < 1)
                {
                    SetPixelSpacing(pixelSpacing);
                    IsNeedSetPixelSpacing = false;
                    return;
                }
            }
            else
            {
                // With no extended data, a 1 by 1 spacing is applied directly.
                SetPixelSpacing(new PixelSpacing(1, 1));
                IsNeedSetPixelSpacing = false;
                return;
            }
            // Reached only when extended data existed but its spacing was out of range. The first
            // time, a 1 by 1 spacing is used. Otherwise the previous spacing is kept and the flag
            // asks for calibration.
            if (CurrentPixelSpacing == null)
            {
                SetPixelSpacing(new PixelSpacing(1, 1));
                IsNeedSetPixelSpacing = false;
            }
            else
            {  //需要设置像素定标
                IsNeedSetPixelSpacing = true;
            }
        }
        private IVidValue GetVidValueByTag(VidTag vidTag, VidExtendedData extendedData)
        {
            IVidValue value = null;
            // Keys are matched on their Group and Element values. The first matching key is then
            // used for the dictionary lookup. A missing tag or null data gives null.
            var tag = extendedData.Data?.Keys?.FirstOrDefault(v => v.Group == vidTag.Group && v.Element == vidTag.Element);
            if (tag != null && (extendedData.Data?.TryGetValue(tag, out value) == true))
            {
                return value;
            }
            return null;
        }

        /// <summary>
        /// 获取X方向像素定标
        /// 单位mm
        /// </summary>
        /// <param name="extendedData"></param>
        /// <returns></returns>
        private double GetPhysicalDeltaX(VidExtendedData extendedData)
        {
            var fileValue = GetVidValueByTag(DicomTagPhysicalDeltaX, extendedData);
            if (fileValue != null)
            {
                var unitValue = GetVidValueByTag(DicomTagPhysicalUnitsX, extendedData);
                // A unit code of 3 means centimetres, converted to millimetres by multiplying by
                // 10. For example, 0.02 cm becomes 0.2 mm. Any other unit code or a missing tag
                // returns 1, and non-numeric unit text throws from Convert.ToInt16.
                if (unitValue != null && Convert.ToInt16(unitValue.GetValue().ToString()) == 3)
                {
                    var doubleValue = Convert.ToDouble(fileValue.GetValue().ToString());
                    return doubleValue * 10;
                }
            }
            return 1;
        }
        /// <summary>
        /// 获取Y方向像素定标
        /// 单位mm
        /// </summary>
        /// <param name="extendedData"></param>
        /// <returns></returns>
        private double GetPhysicalDeltaY(VidExtendedData extendedData)
        {
            // Same steps as the X version, using the Y delta and Y unit tags.
            var fileValue = GetVidValueByTag(DicomTagPhysicalDeltaY, extendedData);
            if (fileValue != null)
            {
                var unitValue = GetVidValueByTag(DicomTagPhysicalUnitsY, extendedData);
                if (unitValue != null && Convert.ToInt16(unitValue.GetValue().ToString()) == 3)
                {//3表示单位是cm  转为mm
                    var doubleValue = Convert.ToDouble(fileValue.GetValue().ToString());
                    return doubleValue * 10;
                }
            }
            return 1;
        }

        /// <summary>
        /// Converts millimetres to the current unit. Centimetres divide by 10, and any other unit
        /// returns the value unchanged.
        /// </summary>
        internal double GetLengthWithUnit(double length)
        {
            if (_mearsureUnit == MearsureUnit.cm)
                length = length / 10;
            return length;
        }
        /// <summary>
        /// 根据当前单位cm/mm  返回当前值的mm
        /// </summary>
        /// <param name="currentvalue"></param>
        /// <param name="currentMearsureUnit"></param>
        /// <returns></returns>
        internal double GetMillimeters(double currentvalue, MearsureUnit currentMearsureUnit)
        {
            // Stays 0 for any unit other than mm or cm.
            double value = 0;
            switch (currentMearsureUnit)
            {
                case MearsureUnit.mm:
                    value = currentvalue;
                    break;
                case MearsureUnit.cm:
                    value = currentvalue * 10;
                    break;
                default:
                    break;
            }
            return value;
        }
        /// <summary>
        /// 设置物理像素定标和显示像素定标
        /// </summary>
        /// <param name="pixelSpacing"></param>
        public void SetPixelSpacing(PixelSpacing pixelSpacing)
        {
            // The pixel length uses only the X spacing. For example, 0.2 mm per pixel gives 40 /
            // 0.2 = 200 pixels, and an X spacing of 0 gives positive infinity. The pixel length
            // and the physical length are set before the spacing because the spacing setter raises
            // IsValueChanged, so handlers see the new values.
            SetPixelLength(DefaultPhysicsLength / pixelSpacing.PhysicalDeltaX);
            CurrentPhysicsLength = GetLengthWithUnit(DefaultPhysicsLength);
            CurrentPixelSpacing = pixelSpacing;
        }
        #endregion

        protected virtual void OnValueChanged()
        {
            // Handlers receive null rather than EventArgs.Empty as their event args.
            IsValueChanged?.Invoke(this, null);
        }
        protected virtual void OnIsNeedSetPixelSpacingChanged()
        {
            IsNeedSetPixelSpacingChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Group and element pairs that GetVidValueByTag matches against the extended data keys.
        /// </summary>
        private static readonly VidTag DicomTagPixelSpacing = new VidTag("0028", "0030");
        private static readonly VidTag DicomTagPhysicalDeltaY = new VidTag("0018", "602E");
        private static readonly VidTag DicomTagPhysicalDeltaX = new VidTag("0018", "602C");
        private static readonly VidTag DicomTagPhysicalUnitsX = new VidTag("0018", "6024");
        private static readonly VidTag DicomTagPhysicalUnitsY = new VidTag("0018", "6026");

    }
}

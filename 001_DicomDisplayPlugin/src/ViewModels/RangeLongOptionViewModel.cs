/*
 * Binds a bounded long parameter in the same way as the int variant. Its ValueDescription has a
 * special "DiskSize" mode that shows a byte count in binary units instead of applying the format
 * string.
 */
using Alsaren.IUS.Common.Setting.ConfigModel.Parameters;

namespace DicomDisplayPlugin.ViewModels
{
    public class RangeLongOptionViewModel : RangeOptionViewModel<RangeLongParameter>
    {
        private readonly string _valueFormat;
        public long Value
        {
            get { return Parameter.Value; }
            set
            {
                if (Parameter.Value != value)
                {
                    Parameter.Value = value;
                    OnPropertyChanged(() => Value);
                    OnPropertyChanged(() => ValueDescription);
                }
            }
        }

        public long MinValue
        {
            get { return Parameter.MinValue; }
        }

        public long MaxValue
        {
            get { return Parameter.MaxValue; }
        }

        public string ValueDescription
        {
            get
            {
                // The literal "DiskSize" selects unit scaling; any other string is used as a
                // composite format.
                if (_valueFormat == "DiskSize")
                {
                    // Each unit has an exact-boundary case and an open range, with thresholds at
                    // successive powers of 1024; for example, 1536 falls in the KB range and gives
                    // 1536 / 1024 = 1.5, shown as "1.50 KB".
                    if (Value == 1024)
                    {
                        return "1.00 KB";
                    }
                    if ((Value > 1024) && (Value < 1048576))
                    {
                        return (Value / 1024d).ToString("f2") + " KB";
                    }
                    if (Value == 1048576)
                    {
                        return "1.00 MB";
                    }
                    if ((Value > 1048576) && (Value < 1073741824))
                    {
                        return (Value / 1024d / 1024d).ToString("f2") + " MB";
                    }
                    if (Value == 1073741824)
                    {
                        return "1.00 GB";
                    }
                    if ((Value > 1073741824) && (Value < 1099511627776))
                    {
                        return (Value / 1024d / 1024d / 1024d).ToString("f2") + " GB";
                    }
                    if (Value == 1099511627776)
                    {
                        return "1.00 TB";
                    }
                    // There is no larger unit, so 2048 × 1024^4 still shows as "2048.00 TB".
                    if (Value > 1099511627776)
                    {
                        return (Value / 1024d / 1024d / 1024d / 1024d).ToString("f2") + " TB";
                    }
                    // Anything below 1024, including zero and negatives, falls through to plain
                    // bytes; for example, 500 gives "500 Byte".
                    return Value.ToString() + " Byte";
                }
                // Outside DiskSize mode, zero or negative values show as empty text rather than a
                // formatted number.
                if (Value <= 0) { return string.Empty; }
                return string.Format(_valueFormat, Value);
            }
        }

        public RangeLongOptionViewModel(RangeLongParameter parameter, string valueFormat)
            : base(parameter)
        {
            _valueFormat = valueFormat;
        }

        public override void SetToSavedValue()
        {
            Value = Parameter.SavedValue;
        }
    }
}

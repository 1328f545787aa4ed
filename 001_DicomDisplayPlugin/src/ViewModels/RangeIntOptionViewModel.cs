/*
 * Binds a bounded integer parameter: Value reads and writes the parameter, MinValue and MaxValue
 * pass its bounds through, and ValueDescription formats the value with the format string given at
 * construction. The setter does not save; saving is left to the base class's LostFocusCommand.
 * Changes made to the parameter elsewhere are relayed through its ValueChanged event until
 * disposal.
 */
using System;
using Alsaren.IUS.Common.Setting.ConfigModel.Parameters;

namespace DicomDisplayPlugin.ViewModels
{
    public class RangeIntOptionViewModel : RangeOptionViewModel<RangeIntParameter>
    {
        private readonly string _valueFormat;

        public int DefaultValue { get; set; }

        public int Value
        {
            get { return Parameter.Value; }
            set
            {
                if (Parameter.Value != value)
                {
                    Parameter.Value = value;
                    OnPropertyChanged(() => Value);
                    // ValueDescription is derived from Value, so it must be re-notified with it.
                    OnPropertyChanged(() => ValueDescription);
                }
            }
        }

        public int MinValue
        {
            get { return Parameter.MinValue; }
        }

        public int MaxValue
        {
            get { return Parameter.MaxValue; }
        }

        public string ValueDescription
        {
            // For example, a format of "{0} %" with Value 40 gives "40 %".
            get { return string.Format(_valueFormat, Value); }
        }

        public RangeIntOptionViewModel(RangeIntParameter parameter, string valueFormat)
            : base(parameter)
        {
            // Keeps bindings current when the parameter changes without going through this view
            // model; the matching unsubscribe is in DoDispose.
            Parameter.ValueChanged += OnParameterValueChanged;
            _valueFormat = valueFormat;
        }

        private void OnParameterValueChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(() => Value);
            OnPropertyChanged(() => ValueDescription);
        }

        public override void SetToSavedValue()
        {
            Value = Parameter.SavedValue;
        }

        protected override void DoDispose()
        {
            Parameter.ValueChanged -= OnParameterValueChanged;
        }
    }
}

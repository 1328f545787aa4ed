/*
 * Exposes an EnumStringParameter as a bindable choice. The choices are copied from the parameter's
 * Source, Value reads and writes the parameter directly, and the value the parameter held at
 * construction is kept as the reset default.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Setting.ConfigModel.Parameters;

namespace DicomDisplayPlugin.ViewModels
{
    public class EnumStringOptionViewModel : SettingOptionViewModel<EnumStringParameter>
    {
        private IReadOnlyList<string> _options;

        public string DefaultValue { get; set; }

        public string Value
        {
            get { return Parameter.Value; }
            set
            {
                // Writes only on a real change, then notifies and, when AutoSave is on, persists
                // at once.
                if (Parameter.Value != value)
                {
                    Parameter.Value = value;
                    OnPropertyChanged(() => Value);
                    if (AutoSave)
                    {
                        SaveValue();
                    }
                }
            }
        }

        public IReadOnlyList<string> Options
        {
            get { return _options; }
            set
            {
                if (!Equals(_options, value))
                {
                    _options = value;
                    OnPropertyChanged(() => Options);
                }
            }
        }

        public EnumStringOptionViewModel(EnumStringParameter parameter)
            : base(parameter)
        {
            // ToList takes a snapshot, so later changes to Source do not appear in Options.
            Options = Parameter.Source.ToList();
            DefaultValue = Parameter.Value;
        }

        public override void ResetValue()
        {
            // Restores the constructor-time value straight into the parameter, bypassing the Value
            // setter, so no notification or autosave happens here.
            Parameter.Value = DefaultValue;
        }

        public override void SetToSavedValue()
        {
            // Goes through the Value setter, so a differing saved value is notified and, with
            // AutoSave on, saved again.
            Value = Parameter.SavedValue;
        }
    }
}

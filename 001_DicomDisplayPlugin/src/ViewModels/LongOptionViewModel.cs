/*
 * Binds a long parameter for editing: Value reads and writes the parameter, and the value present
 * at construction serves as the reset default.
 */
using Alsaren.IUS.Common.Setting.ConfigModel.Parameters;

namespace DicomDisplayPlugin.ViewModels
{
    public class LongOptionViewModel : SettingOptionViewModel<LongParameter>
    {
        public long DefaultValue { get; set; }

        public long Value
        {
            get { return Parameter.Value; }
            set
            {
                // Only a real change writes, notifies and, when AutoSave is on, saves.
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

        public LongOptionViewModel(LongParameter parameter)
            : base(parameter)
        {
            DefaultValue = Parameter.Value;
        }

        public override void ResetValue()
        {
            // Writes the parameter directly, so no notification or autosave is raised.
            Parameter.Value = DefaultValue;
        }

        public override void SetToSavedValue()
        {
            // Routed through Value so the usual notification and autosave apply.
            Value = Parameter.SavedValue;
        }
    }
}

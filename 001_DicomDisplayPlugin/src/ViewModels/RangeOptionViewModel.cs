/*
 * Base for bounded option view models. It supplies a LostFocusCommand that persists the current
 * value through SaveValue when AutoSave is on, so range edits are saved when the command runs
 * rather than on every change.
 */
using System.Windows.Input;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.IUS.Common.Setting.ConfigModel.Parameters;

namespace DicomDisplayPlugin.ViewModels
{
    public abstract class RangeOptionViewModel<T> : SettingOptionViewModel<T> where T : IParameter
    {
        public ICommand LostFocusCommand { get; }

        protected RangeOptionViewModel(T parameter)
            : base(parameter)
        {
            LostFocusCommand = new RelayCommand(OnExecuteLostFocus);
        }

        private void OnExecuteLostFocus(object o)
        {
            if (AutoSave)
            {
                SaveValue();
            }
        }
    }
}

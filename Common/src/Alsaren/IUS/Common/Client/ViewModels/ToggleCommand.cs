using System;

namespace Alsaren.IUS.Common.Client.ViewModels
{
    /// <summary>
    /// Button command with a checked state.
    /// </summary>
    public class ToggleCommand : ButtonCommand
    {
        private bool _isChecked;

        /// <summary>
        /// Creates the command over its action and description.
        /// </summary>
        public ToggleCommand(Action<object> executeAction, string description = "", Func<object, bool> canExecuteFunc = null) : base(executeAction, description, canExecuteFunc)
        {
        }

        /// <summary>
        /// Whether the toggle is on; raises a change notice when it changes.
        /// </summary>
        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                if (_isChecked != value)
                {
                    _isChecked = value;
                    OnPropertyChanged(() => IsChecked);
                }
            }
        }
    }
}

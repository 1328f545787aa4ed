using System;
using System.Windows.Input;

namespace Alsaren.miviVel.Common.Client.Shared.Common.ViewModels
{
    /// <summary>
    /// Command with no enabled state; with no check given it can always run.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _executeAction;
        private readonly Func<object, bool> _canExecute;

        /// <summary>
        /// Action when execute command
        /// </summary>
        /// <param name="execute">Parameterless Action</param>
        /// <param name="canExecute">Parameterless function that determines if the command can be executed</param>
        public RelayCommand(Action execute, Func<bool> canExecute = null) :
            this(p => execute(), canExecute == null ? (Func<object, bool>)null : p => canExecute())
        {
        }

        /// <summary>
        /// Action when execute command
        /// </summary>
        public RelayCommand(Action<object> executeAction, Func<object, bool> canExecute = null)
        {
            _executeAction = executeAction;
            _canExecute = canExecute;
        }

        /// <summary>
        /// Never raised in this class, so bound controls do not re-query CanExecute by themselves.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                _executeAction(parameter);
            }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }
    }
}

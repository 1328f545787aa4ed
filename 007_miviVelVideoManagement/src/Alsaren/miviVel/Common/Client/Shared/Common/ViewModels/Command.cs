/*
 * Wraps an execute delegate and an optional predicate as an ICommand, gated first by the inherited
 * IsEnabled flag. Execute checks CanExecute itself and logs the description before running the
 * action. Toggling IsEnabled raises CanExecuteChanged, so bound controls query the command again.
 */
using Alsaren.IUS.Common.Log;
using System;
using System.Windows.Input;

namespace Alsaren.miviVel.Common.Client.Shared.Common.ViewModels
{
    public abstract class Command : ViewModel, ICommand
    {
        private readonly Action<object> _executeAction;
        private readonly Func<object, bool> _canExecuteFunc;

        protected Command(Action<object> executeAction, Func<object, bool> canExecuteFunc = null)
        {
            // A null action fails at construction rather than at the first Execute.
            if (executeAction == null)
            {
                throw new NullReferenceException("Execute Action can not be null");
            }
            _executeAction = executeAction;
            _canExecuteFunc = canExecuteFunc;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            if (!IsEnabled)
            {
                return false;
            }

            // With no predicate, an enabled command can always execute.
            return _canExecuteFunc == null || _canExecuteFunc(parameter);
        }

        public void Execute(object parameter)
        {
            // Calling Execute while disabled or rejected by the predicate does nothing and writes
            // no log line.
            if (CanExecute(parameter))
            {
                Logger.WriteLineInfo($"Execute Command with description {Description}");
                _executeAction(parameter);
            }
        }

        public virtual void OnCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnIsEnabledChanged()
        {
            OnCanExecuteChanged();
            base.OnIsEnabledChanged();
        }
    }
}

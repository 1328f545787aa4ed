using System;

namespace Alsaren.IUS.Common.Client.ViewModels
{
    /// <summary>
    /// The shared client relay command under the name the client parts import.
    /// </summary>
    public class RelayCommand : Alsaren.miviVel.Common.Client.Shared.Common.ViewModels.RelayCommand
    {
        /// <summary>
        /// Creates the command over a parameterless action and check.
        /// </summary>
        public RelayCommand(Action execute, Func<bool> canExecute = null) : base(execute, canExecute)
        {
        }

        /// <summary>
        /// Creates the command over an action and check taking the parameter.
        /// </summary>
        public RelayCommand(Action<object> executeAction, Func<object, bool> canExecute = null) : base(executeAction, canExecute)
        {
        }
    }
}

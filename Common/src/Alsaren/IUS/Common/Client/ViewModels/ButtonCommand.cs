using System;

namespace Alsaren.IUS.Common.Client.ViewModels
{
    /// <summary>
    /// The shared client button command under the name the client parts import.
    /// </summary>
    public class ButtonCommand : Alsaren.miviVel.Common.Client.Shared.Common.ViewModels.ButtonCommand
    {
        /// <summary>
        /// Creates the command over its action, description and optional check.
        /// </summary>
        public ButtonCommand(Action<object> executeAction, string description = "", Func<object, bool> canExecuteFunc = null) : base(executeAction, description, canExecuteFunc)
        {
        }
    }
}

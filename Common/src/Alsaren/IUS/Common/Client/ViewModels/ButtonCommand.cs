using System;

namespace Alsaren.IUS.Common.Client.ViewModels
{
    /// <summary>
    /// The shared client button command under the name the client parts import: a <see cref="Command"/>
    /// with its description given in the constructor.
    /// </summary>
    public class ButtonCommand : Command
    {
        /// <summary>
        /// Creates the command over its action, description and optional check.
        /// </summary>
        public ButtonCommand(Action<object> executeAction, string description = "", Func<object, bool> canExecuteFunc = null) : base(executeAction, canExecuteFunc)
        {
            Description = description;
        }
    }
}

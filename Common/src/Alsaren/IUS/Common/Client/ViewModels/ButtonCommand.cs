using System;

namespace Alsaren.IUS.Common.Client.ViewModels
{
    /// <summary>
    /// The client's command with a description, under the name the client parts import (a
    /// <see cref="Command"/>, so it stands wherever they declare a Command).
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

/*
 * Command that takes its description as an optional constructor argument, defaulting to empty, and
 * passes both delegates on to Command.
 */
using System;

namespace Alsaren.miviVel.Common.Client.Shared.Common.ViewModels
{
    public class ButtonCommand : Command
    {
        public ButtonCommand(Action<object> executeAction, string description = "", Func<object, bool> canExecuteFunc = null) : base(executeAction, canExecuteFunc)
        {
            Description = description;
        }

    }
}

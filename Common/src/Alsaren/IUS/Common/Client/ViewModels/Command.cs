namespace Alsaren.IUS.Common.Client.ViewModels
{
    /// <summary>
    /// The shared client Command under the name the client parts import.
    /// </summary>
    public abstract class Command : Alsaren.miviVel.Common.Client.Shared.Common.ViewModels.Command
    {
        /// <summary>
        /// Creates the command over its action and optional check.
        /// </summary>
        protected Command(System.Action<object> executeAction, System.Func<object, bool> canExecuteFunc = null) : base(executeAction, canExecuteFunc)
        {
        }
    }
}

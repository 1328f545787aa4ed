using Alsaren.IUS.Common.Log;

namespace Alsaren.IUS.Common.Client.ViewModels
{
    /// <summary>
    /// The shared client BasePageViewModel under the name the client parts import; raises
    /// <see cref="OnExcuteCloseHandler"/> when its close command runs.
    /// </summary>
    public abstract class BasePageViewModel : Alsaren.miviVel.Common.Client.Shared.Common.ViewModels.BasePageViewModel
    {
        /// <summary>
        /// Raised when the close command runs, before the page closes.
        /// </summary>
        public event System.EventHandler OnExcuteCloseHandler;

        /// <summary>
        /// Logs a message about this page, naming the page.
        /// </summary>
        public void LogSomething(string message)
        {
            Logger.WriteLineInfo(GetType().Name + ": " + message);
        }

        /// <summary>
        /// Raises <see cref="OnExcuteCloseHandler"/>, then closes.
        /// </summary>
        protected override void OnExecuteClose(object o)
        {
            OnExcuteCloseHandler?.Invoke(this, System.EventArgs.Empty);
            base.OnExecuteClose(o);
        }
    }
}

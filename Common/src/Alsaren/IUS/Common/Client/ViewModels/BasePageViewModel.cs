using Alsaren.IUS.Common.Log;

namespace Alsaren.IUS.Common.Client.ViewModels
{
    /// <summary>
    /// The shared client BasePageViewModel under the name the client parts import.
    /// </summary>
    public abstract class BasePageViewModel : Alsaren.miviVel.Common.Client.Shared.Common.ViewModels.BasePageViewModel
    {
        /// <summary>
        /// Logs a message about this page, naming the page.
        /// </summary>
        public void LogSomething(string message)
        {
            Logger.WriteLineInfo(GetType().Name + ": " + message);
        }
    }
}

using System;
using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.Common.Interfaces
{
    /// <summary>
    /// Runs work on the client's UI thread.
    /// </summary>
    public interface IMainDispatcher
    {
        /// <summary>Runs the action on the UI thread and waits for it.</summary>
        void Invoke(Action action);

        /// <summary>Runs a modal action (a dialog) on the UI thread.</summary>
        void DoModalAction(Action action);

        /// <summary>Runs the action behind a busy indicator showing the text, then the completion.</summary>
        void DoModalAction(Action action, string busyText, Action completed);
    }
}

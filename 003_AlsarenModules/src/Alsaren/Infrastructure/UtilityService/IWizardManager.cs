using System;

namespace Alsaren.Infrastructure.UtilityService
{
    /// <summary>
    /// The scanner's progress dialog for long jobs.
    /// </summary>
    public interface IWizardManager
    {
        /// <summary>Shows the dialog with <paramref name="title"/> and <paramref name="message"/>, runs <paramref name="action"/>, and offers <paramref name="buttons"/>.</summary>
        void Startup(string title, string message, Action action, int progress, params WizardButton[] buttons);

        /// <summary>Shows more progress.</summary>
        void UpdateProgress(string message, int progressPercentage = -1);

        /// <summary>Shows more progress without a message.</summary>
        void UpdateProgress(int progressPercentage);

        /// <summary>Marks the dialog as closing until the returned object is disposed.</summary>
        IDisposable ClosingWizard();

        /// <summary>Closes the dialog showing <paramref name="message"/>.</summary>
        void Close(string message, bool succeeded);
    }
}

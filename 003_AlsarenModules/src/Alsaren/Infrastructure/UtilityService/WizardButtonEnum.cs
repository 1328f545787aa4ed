namespace Alsaren.Infrastructure.UtilityService
{
    /// <summary>
    /// Buttons of the progress dialog.
    /// </summary>
    public enum WizardButtonEnum
    {
        /// <summary>Stops the job.</summary>
        Abort,

        /// <summary>Closes the dialog.</summary>
        Ok,
    }
}

using System;

namespace Alsaren.Infrastructure.UtilityService
{
    /// <summary>
    /// A button of the progress dialog and what it does.
    /// </summary>
    public class WizardButton
    {
        /// <summary>Makes the button.</summary>
        public WizardButton(WizardButtonEnum kind, Action action)
        {
            Kind = kind;
            Action = action;
        }

        /// <summary>Which button.</summary>
        public WizardButtonEnum Kind { get; private set; }

        /// <summary>What it does.</summary>
        public Action Action { get; private set; }
    }
}

using System;
using Alsaren.miviVel.Common.Client.Managers.DiagnosisTerm.Args;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces
{
    /// <summary>
    /// The diagnosis terms a report's description and summary are written from.
    /// </summary>
    public interface IDiagnosisTermManager
    {
        /// <summary>The term template chosen.</summary>
        TermTemplate SelectedTemplate { get; }

        /// <summary>Whether the terms picked go to the description (else the summary).</summary>
        bool IsDescription { get; set; }

        /// <summary>Raised when another term template is chosen.</summary>
        event EventHandler SelectedTemplateChanged;

        /// <summary>Raised when the picking of terms is finished.</summary>
        event EventHandler<TermSelectedArgs> SelectTermCompleted;

        /// <summary>Forgets the terms picked.</summary>
        void ClearSelectTermItems();
    }
}

using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.RemoteDiagnosis.ViewModels
{
    /// <summary>
    /// The evaluation part of a consultation's page.
    /// </summary>
    public interface IConsultationEvaluationViewModel : IViewModel, IDisposable
    {
        /// <summary>Whether it is working.</summary>
        bool IsBusy { get; set; }

        /// <summary>Raised when it asks to be closed.</summary>
        event EventHandler ClosedRequest;

        /// <summary>Whether the user may leave it now.</summary>
        bool CanLeave();
    }
}

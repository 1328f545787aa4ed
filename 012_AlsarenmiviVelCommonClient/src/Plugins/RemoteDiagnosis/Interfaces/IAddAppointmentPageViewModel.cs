using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.RemoteDiagnosis.Interfaces
{
    /// <summary>
    /// The page creating or editing an appointment.
    /// </summary>
    public interface IAddAppointmentPageViewModel : IPageViewModel
    {
    }
}

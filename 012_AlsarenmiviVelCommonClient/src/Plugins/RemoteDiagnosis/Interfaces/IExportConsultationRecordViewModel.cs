using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.RemoteDiagnosis.Interfaces
{
    /// <summary>
    /// The page exporting consultations.
    /// </summary>
    public interface IExportConsultationRecordViewModel : IPageViewModel
    {
    }
}

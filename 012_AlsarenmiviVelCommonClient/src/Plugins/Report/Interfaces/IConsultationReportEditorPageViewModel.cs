using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.Report.Interfaces
{
    /// <summary>
    /// The page editing a consultation's report.
    /// </summary>
    public interface IConsultationReportEditorPageViewModel : IPageViewModel
    {
    }
}

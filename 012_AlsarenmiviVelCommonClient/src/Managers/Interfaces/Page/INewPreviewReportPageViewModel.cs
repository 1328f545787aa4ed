using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.Interfaces;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Page
{
    /// <summary>
    /// The page previewing a report.
    /// </summary>
    public interface INewPreviewReportPageViewModel : IPageViewModel
    {
    }
}

using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.Interfaces;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Page
{
    /// <summary>
    /// The page showing the exam data downloads.
    /// </summary>
    public interface IDownloadStatusPageViewModel : IPageViewModel
    {
    }
}

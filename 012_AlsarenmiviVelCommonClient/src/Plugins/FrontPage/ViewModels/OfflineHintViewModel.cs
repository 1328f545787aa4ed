using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.ViewModels;

namespace Alsaren.miviVel.Common.Client.Plugins.FrontPage.ViewModels
{
    /// <summary>
    /// The hint shown while the client works offline.
    /// </summary>
    public class OfflineHintViewModel : ViewModel
    {
    }
}

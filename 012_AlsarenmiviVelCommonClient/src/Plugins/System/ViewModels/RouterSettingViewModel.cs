using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Plugins.System.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.System.ViewModels
{
    /// <summary>
    /// The router (network) settings.
    /// </summary>
    public class RouterSettingViewModel : ModalPageViewModel, IRouterSettingPageViewModel
    {
    }
}

using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Plugins.Account.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.Account.ViewModels
{
    /// <summary>
    /// The client's settings.
    /// </summary>
    public class SystemSettingPageViewModel : BasePageViewModel, ISystemSettingPageViewModel
    {
    }
}

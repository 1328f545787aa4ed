using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Plugins.Account.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.Account.ViewModels
{
    /// <summary>
    /// Shows the system's information.
    /// </summary>
    public class SystemInfoPageViewModel : BasePageViewModel, ISystemInfoPageViewModel
    {
    }
}

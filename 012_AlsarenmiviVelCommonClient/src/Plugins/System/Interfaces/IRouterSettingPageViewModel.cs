using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.System.Interfaces
{
    /// <summary>
    /// The page of the router (network) settings.
    /// </summary>
    public interface IRouterSettingPageViewModel : IPageViewModel
    {
    }
}

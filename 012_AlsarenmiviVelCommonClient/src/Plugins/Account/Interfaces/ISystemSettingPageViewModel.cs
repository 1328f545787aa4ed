using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.Account.Interfaces
{
    /// <summary>
    /// The page of the client's settings.
    /// </summary>
    public interface ISystemSettingPageViewModel : IPageViewModel
    {
    }
}

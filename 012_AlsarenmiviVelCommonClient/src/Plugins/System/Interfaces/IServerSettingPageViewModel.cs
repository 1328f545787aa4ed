using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.System.Interfaces
{
    /// <summary>
    /// The page choosing the server.
    /// </summary>
    public interface IServerSettingPageViewModel : IPageViewModel
    {
    }
}

using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.Account.Interfaces
{
    /// <summary>
    /// The page showing the system's information.
    /// </summary>
    public interface ISystemInfoPageViewModel : IPageViewModel
    {
    }
}

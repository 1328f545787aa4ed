using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.Interfaces;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Page
{
    /// <summary>
    /// The page repairing the network settings.
    /// </summary>
    public interface IFixNetworkPageViewModel : IPageViewModel
    {
    }
}

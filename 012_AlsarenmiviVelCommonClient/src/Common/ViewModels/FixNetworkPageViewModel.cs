using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Page;
using Alsaren.miviVel.Common.Client.Plugins.Account.ViewModels;

namespace Alsaren.miviVel.Common.Client.Common.ViewModels
{
    /// <summary>
    /// Repairs the network settings (DNS cache, Winsock).
    /// </summary>
    public class FixNetworkPageViewModel : ModalPageViewModel, IFixNetworkPageViewModel
    {
        /// <summary>The repairs.</summary>
        public FixNetworkViewModel FixNetwork { get; } = new FixNetworkViewModel();
    }
}

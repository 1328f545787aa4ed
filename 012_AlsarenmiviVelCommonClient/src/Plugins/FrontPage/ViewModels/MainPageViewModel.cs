using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.ViewModels;

namespace Alsaren.miviVel.Common.Client.Plugins.FrontPage.ViewModels
{
    /// <summary>
    /// The client's main page; its offline hint shows while the server is unreachable.
    /// </summary>
    public class MainPageViewModel
    {
        /// <summary>The offline hint.</summary>
        public static OfflineHintViewModel OfflineHint { get; } = new OfflineHintViewModel { IsVisible = false };
    }
}

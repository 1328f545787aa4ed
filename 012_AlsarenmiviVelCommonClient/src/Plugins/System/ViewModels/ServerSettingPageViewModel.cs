using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Plugins.System.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.System.ViewModels
{
    /// <summary>
    /// Chooses the server the client connects to.
    /// </summary>
    public class ServerSettingPageViewModel : ModalPageViewModel, IServerSettingPageViewModel
    {
        /// <summary>Creates the page; whether an account is signed in.</summary>
        public ServerSettingPageViewModel(bool isSignedIn)
        {
            IsSignedIn = isSignedIn;
        }

        /// <summary>Whether an account is signed in (changing the server signs it off).</summary>
        public bool IsSignedIn { get; }
    }
}

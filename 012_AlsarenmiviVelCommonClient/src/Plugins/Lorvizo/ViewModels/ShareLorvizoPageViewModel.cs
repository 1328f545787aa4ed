using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Managers.miviVelClient;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Plugins.Lorvizo.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.Lorvizo.ViewModels
{
    /// <summary>
    /// Shares a report or exam as a QR code link.
    /// </summary>
    public class ShareLorvizoPageViewModel : ViewModel
    {
        /// <summary>Creates the share.</summary>
        public ShareLorvizoPageViewModel(ShareType shareType, string id)
        {
            ShareType = shareType;
            Id = id;
        }

        /// <summary>Share type.</summary>
        public ShareType ShareType { get; }

        /// <summary>Id.</summary>
        public string Id { get; }

        /// <summary>Whether the share popup shows.</summary>
        public bool IsPopupOpen { get; private set; }

        /// <summary>Shows the share popup.</summary>
        public Task ShowSharePopupAsync()
        {
            IsPopupOpen = true;
            OnPropertyChanged(() => IsPopupOpen);
            return Task.CompletedTask;
        }
    }
}

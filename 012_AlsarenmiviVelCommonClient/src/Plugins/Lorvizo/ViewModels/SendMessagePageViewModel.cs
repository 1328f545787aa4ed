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
    /// Sends a share link by text message.
    /// </summary>
    public class SendMessagePageViewModel : ModalPageViewModel, ISendMessagePageViewModel
    {
        /// <summary>Creates the page for what is shared.</summary>
        public SendMessagePageViewModel(ShareType shareType, string id)
        {
            ShareType = shareType;
            Id = id;
        }

        /// <summary>Share type.</summary>
        public ShareType ShareType { get; }

        /// <summary>Id.</summary>
        public string Id { get; }
    }
}

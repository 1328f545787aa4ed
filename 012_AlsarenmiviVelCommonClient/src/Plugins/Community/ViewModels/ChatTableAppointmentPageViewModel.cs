using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Plugins.Community.Interfaces;
using Alsaren.miviVel.Protocol.Messages.Client.LiveTalking;

namespace Alsaren.miviVel.Common.Client.Plugins.Community.ViewModels
{
    /// <summary>
    /// A chat table's appointment (consultation) page.
    /// </summary>
    public class ChatTableAppointmentPageViewModel : ModalPageViewModel, IChatTableAppointmentViewModel
    {
        /// <summary>Closes the page (retreating from the consultation when asked).</summary>
        public Task CloseAsync(bool isTryRetreat)
        {
            OnClosedRequest();
            return Task.CompletedTask;
        }
    }
}

using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.Community.Interfaces
{
    /// <summary>
    /// The chat table's appointment page.
    /// </summary>
    public interface IChatTableAppointmentViewModel : IPageViewModel
    {
    }
}

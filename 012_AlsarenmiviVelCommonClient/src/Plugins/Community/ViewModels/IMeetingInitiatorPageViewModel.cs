using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.Community.ViewModels
{
    /// <summary>
    /// The page starting a meeting.
    /// </summary>
    public interface IMeetingInitiatorPageViewModel : IPageViewModel
    {
    }
}

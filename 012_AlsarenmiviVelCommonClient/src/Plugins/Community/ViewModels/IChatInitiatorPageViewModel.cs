using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.Community.ViewModels
{
    /// <summary>
    /// The page waiting for a chat request's answer.
    /// </summary>
    public interface IChatInitiatorPageViewModel : IPageViewModel
    {
    }
}

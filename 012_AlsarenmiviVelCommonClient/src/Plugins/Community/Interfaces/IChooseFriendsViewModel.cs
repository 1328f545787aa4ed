using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.Community.Interfaces
{
    /// <summary>
    /// The page choosing whom to call.
    /// </summary>
    public interface IChooseFriendsViewModel : IPageViewModel
    {
    }
}

using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.Community.Interfaces
{
    /// <summary>
    /// The page listing the account's groups.
    /// </summary>
    public interface IGroupListPageViewModel : IPageViewModel
    {
    }
}

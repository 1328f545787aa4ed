using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.Community.Interfaces
{
    /// <summary>
    /// The page removing members from a group.
    /// </summary>
    public interface IDeleteGroupMemberPageViewModel : IPageViewModel
    {
    }
}

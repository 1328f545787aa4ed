using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.Account.Interfaces
{
    /// <summary>
    /// The page changing the account's avatar.
    /// </summary>
    public interface IAlterAvatarPageViewModel : IPageViewModel
    {
    }
}

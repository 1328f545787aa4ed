using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.Account.Interfaces
{
    /// <summary>
    /// The page editing the account's own details.
    /// </summary>
    public interface IMyInfoPageViewModel : IPageViewModel
    {
    }
}

using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.Account.Interfaces
{
    /// <summary>
    /// The page listing the account's terminals.
    /// </summary>
    public interface IMyTerminalPageViewModel : IPageViewModel
    {
    }
}

using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Plugins.Account.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.Account.ViewModels.AssignTerminal
{
    /// <summary>
    /// Lists the account's terminals.
    /// </summary>
    public class MyTerminalPageViewModel : BasePageViewModel, IMyTerminalPageViewModel
    {
    }
}

using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.Interfaces;
using Alsaren.IUS.Common.Client.ViewModels;

namespace Alsaren.miviVel.Common.Client.Common.ViewModels.RegisterAccount
{
    /// <summary>
    /// The page registering an account.
    /// </summary>
    public interface IRegisterAccountViewModel : IPageViewModel
    {
    }
}

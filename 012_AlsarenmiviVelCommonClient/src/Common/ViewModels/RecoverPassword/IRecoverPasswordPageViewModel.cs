using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.Interfaces;
using Alsaren.IUS.Common.Client.ViewModels;

namespace Alsaren.miviVel.Common.Client.Common.ViewModels.RecoverPassword
{
    /// <summary>
    /// The page recovering a password.
    /// </summary>
    public interface IRecoverPasswordPageViewModel : IPageViewModel
    {
    }
}

using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.Interfaces;
using Alsaren.IUS.Common.Client.ViewModels;

namespace Alsaren.miviVel.Common.Client.Common.ViewModels.RecoverPassword
{
    /// <summary>
    /// Recovers a password with a code sent to the account's phone or mail.
    /// </summary>
    public class RecoverPasswordPageViewModel : ModalPageViewModel, IRecoverPasswordPageViewModel
    {
    }
}

using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Page;
using Alsaren.miviVel.Common.Client.Plugins.Account.ViewModels;

namespace Alsaren.miviVel.Common.Client.Common.ViewModels
{
    /// <summary>
    /// Asks for the verification code sent to the phone for an automatic sign-in.
    /// </summary>
    public class AutomaticLoginVerificationViewModel : ModalPageViewModel, IAutomaticLoginVerificationViewModel
    {
        /// <summary>Creates the page for the phone the code went to.</summary>
        public AutomaticLoginVerificationViewModel(string phone)
        {
            Phone = phone;
        }

        /// <summary>The phone the code went to.</summary>
        public string Phone { get; }

        /// <summary>Raised with the code entered.</summary>
        public event Action<string> VerificationCodeChanged;

        /// <summary>Hands on the code entered.</summary>
        public void SetVerificationCode(string code) => VerificationCodeChanged?.Invoke(code);
    }
}

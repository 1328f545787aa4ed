using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.Interfaces;
using Alsaren.IUS.Common.Client.ViewModels;

namespace Alsaren.miviVel.Common.Client.Common.ViewModels.RegisterAccount
{
    /// <summary>
    /// Registers an account with a verification code.
    /// </summary>
    public class RegisterAccountPageViewModel : ModalPageViewModel, IRegisterAccountViewModel
    {
        /// <summary>Raised when the user agrees to the privacy policy, or no longer does.</summary>
        public event EventHandler<bool> IsAgreePrivacyPolicyChanged;

        /// <summary>Records whether the user agrees to the privacy policy.</summary>
        public void SetAgreePrivacyPolicy(bool agreed) => IsAgreePrivacyPolicyChanged?.Invoke(this, agreed);
    }
}

using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.Interfaces;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Managers;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Protocol.Messages.RegisterAccount;

namespace Alsaren.miviVel.Common.Client.Common.ViewModels.RegisterAccount
{
    /// <summary>
    /// Registers an account with a verification code: the send command asks for a code for the
    /// phone number or mail address, the submit command registers the account name and password
    /// with it; a registration that succeeds closes the page and raises the register manager's
    /// RegisterSuccessful (the login page then signs the new account in).
    /// </summary>
    public class RegisterAccountPageViewModel : ModalPageViewModel, IRegisterAccountViewModel
    {
        private readonly IRegisterAccountManager _registerAccountManager;
        private RegistAccountStatus? _status;

        /// <summary>
        /// Creates the page over the registered <see cref="IRegisterAccountManager"/>.
        /// </summary>
        public RegisterAccountPageViewModel()
        {
            _registerAccountManager = AppManager.Instance.GetManager<IRegisterAccountManager>();
            SendVerifyCodeCommand = new ButtonCommand(OnSendVerifyCode, nameof(TranslateKeyOfViewModel.GetVerifyCode));
        }

        /// <summary>Raised when the user agrees to the privacy policy, or no longer does.</summary>
        public event EventHandler<bool> IsAgreePrivacyPolicyChanged;

        /// <summary>The phone number or mail address the code is sent to.</summary>
        public string RegistInfo { get; set; }

        /// <summary>The new account's name.</summary>
        public string AccountName { get; set; }

        /// <summary>The new account's password.</summary>
        public string Password { get; set; }

        /// <summary>The verification code received.</summary>
        public string VerifyCode { get; set; }

        /// <summary>The server's answer to the last send or submit; null before any.</summary>
        public RegistAccountStatus? Status
        {
            get => _status;
            private set
            {
                _status = value;
                OnPropertyChanged(() => Status);
            }
        }

        /// <summary>Sends a verification code to <see cref="RegistInfo"/>.</summary>
        public ButtonCommand SendVerifyCodeCommand { get; }

        /// <summary>Records whether the user agrees to the privacy policy.</summary>
        public void SetAgreePrivacyPolicy(bool agreed) => IsAgreePrivacyPolicyChanged?.Invoke(this, agreed);

        private async void OnSendVerifyCode(object o)
        {
            IsBusy = true;
            Status = await _registerAccountManager.SendVerifyCodeAsync(RegistInfo);
            IsBusy = false;
        }

        /// <summary>
        /// Registers the account; only a success closes the page and raises RegisterSuccessful.
        /// </summary>
        protected override async void OnExecuteSubmitCommand(object o)
        {
            IsBusy = true;
            Status = await _registerAccountManager.RegistAccountAsync(RegistInfo, VerifyCode, AccountName, Password);
            if (Status == RegistAccountStatus.Success)
            {
                base.OnExecuteSubmitCommand(o);
                _registerAccountManager.OnRegisterSuccessful(new CurrentRegisterAccount { RegistInfo = RegistInfo, AccountName = AccountName, Password = Password });
            }
            IsBusy = false;
        }
    }
}

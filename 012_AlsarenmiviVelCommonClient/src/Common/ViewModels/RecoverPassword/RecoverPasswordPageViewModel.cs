using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.Interfaces;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Managers;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Protocol.Messages.RegisterAccount;

namespace Alsaren.miviVel.Common.Client.Common.ViewModels.RecoverPassword
{
    /// <summary>
    /// Recovers a password with a code sent to the account's phone or mail: the send command asks
    /// for the code, the submit command sets the new password with it; a recovery that succeeds
    /// closes the page and raises the register manager's RecoverPasswordSuccessful.
    /// </summary>
    public class RecoverPasswordPageViewModel : ModalPageViewModel, IRecoverPasswordPageViewModel
    {
        private readonly IRegisterAccountManager _registerAccountManager;
        private RecoverPasswordStatus? _status;

        /// <summary>
        /// Creates the page over the registered <see cref="IRegisterAccountManager"/>.
        /// </summary>
        public RecoverPasswordPageViewModel()
        {
            _registerAccountManager = AppManager.Instance.GetManager<IRegisterAccountManager>();
            SendVerifyCodeCommand = new ButtonCommand(OnSendVerifyCode, nameof(TranslateKeyOfViewModel.GetVerifyCode));
        }

        /// <summary>The account's phone number or mail address.</summary>
        public string RegistInfo { get; set; }

        /// <summary>The verification code received.</summary>
        public string VerifyCode { get; set; }

        /// <summary>The new password.</summary>
        public string Password { get; set; }

        /// <summary>The server's answer to the last send or submit; null before any.</summary>
        public RecoverPasswordStatus? Status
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

        private async void OnSendVerifyCode(object o)
        {
            IsBusy = true;
            Status = await _registerAccountManager.SendRecoverPasswordVerifyCode(RegistInfo);
            IsBusy = false;
        }

        /// <summary>
        /// Sets the new password; only a success closes the page and raises RecoverPasswordSuccessful.
        /// </summary>
        protected override async void OnExecuteSubmitCommand(object o)
        {
            IsBusy = true;
            Status = await _registerAccountManager.RecoverPassword(RegistInfo, VerifyCode, Password);
            if (Status == RecoverPasswordStatus.Success)
            {
                base.OnExecuteSubmitCommand(o);
                _registerAccountManager.OnRecoverPasswordSuccessful();
            }
            IsBusy = false;
        }
    }
}

/*
 * Sends registration and password-recovery requests through the client manager, and raises events
 * when a caller reports success. Each request first checks the connection and returns a
 * connection-failure status at once if it is down. Otherwise the server call runs with the current
 * registration category, and any exception is logged and turned into an UnknownError status. The
 * category is chosen from the UI language at construction and can be changed through the property.
 * Most methods wrap the blocking server call in Task.Run, but RegistAccount runs it on the
 * caller's thread.
 */
using System;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Client;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Protocol.Messages.RegisterAccount;

namespace Alsaren.miviVel.Common.Client.Managers.Account
{
    public class RegisterAccountManager : ClientManager, IRegisterAccountManager
    {
        private readonly IvCloudClientManager _miviVelClientManager;

        public event EventHandler<CurrentRegisterAccount> RegisterSuccessful;

        public event EventHandler RecoverPasswordSuccessful;


        /// <summary>
        /// Read by every server call below except the two-argument RecoverPassword.
        /// </summary>
        private CurrentRegistCategory _currentRegistCategory;

        public CurrentRegistCategory CurrentRegistCategory
        {
            get
            {
                return _currentRegistCategory;
            }
            set
            {
                if (_currentRegistCategory != value)
                {
                    _currentRegistCategory = value;
                }
            }
        }

        public RegisterAccountManager()
        {
            _miviVelClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();
            // Any language other than "Chinese" gives International, including an empty or unknown
            // one.
            CurrentRegistCategory = TranslateHelper.CurrentLanguage != "Chinese"
                ? CurrentRegistCategory.International
                : CurrentRegistCategory.China;
        }

        public Task<RegistAccountStatus> SendVerifyCodeAsync(string registInfo)
        {
            // Checked when the method is called, not when the task runs; a connection lost after
            // this point is left to the server call.
            if (!_miviVelClientManager.IsConnected)
            {
                return Task.Run(() => RegistAccountStatus.ConnectServerFail);
            }
            return Task.Run(() =>
            {
                try
                {
                    // Sends the current language along with the category.
                    return _miviVelClientManager.SendVerifyCode(registInfo,_currentRegistCategory,TranslateHelper.CurrentLanguage);
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError($"SendVerifyCode error:{ex}");
                }

                // Reached only when the server call threw.
                return RegistAccountStatus.UnknownError;
            });
        }

        public Task<RegistAccountStatus> RegistAccountAsync(string registInfo, string verifyCode, string userName,
            string password)
        {
            if (!_miviVelClientManager.IsConnected)
            {
                return Task.Run(() => RegistAccountStatus.ConnectServerFail);
            }
            return Task.Run(() =>
            {
                try
                {
                    return _miviVelClientManager.RegistAccount(registInfo, verifyCode, userName, password,_currentRegistCategory);
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError($"RegistAccount error:{ex}");
                }

                return RegistAccountStatus.UnknownError;
            });
        }

        /// <summary>
        /// Same as RegistAccountAsync, but it blocks the caller instead of returning a task.
        /// </summary>
        public RegistAccountStatus RegistAccount(string registInfo, string verifyCode, string userName,
            string password)
        {
            if (!_miviVelClientManager.IsConnected)
            {
                return RegistAccountStatus.ConnectServerFail;
            }

            try
            {
                return _miviVelClientManager.RegistAccount(registInfo, verifyCode, userName, password,_currentRegistCategory);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"RegistAccount error:{ex}");
            }

            return RegistAccountStatus.UnknownError;
        }



        /// <summary>
        /// 找回密码发送验证码
        /// </summary>
        /// <param name="registInfo"></param>
        public Task<RecoverPasswordStatus> SendRecoverPasswordVerifyCode(string registInfo)
        {
            if (!_miviVelClientManager.IsConnected)
            {
                // Recovery reports ConnectServerError, which is a different member from the
                // ConnectServerFail used by the registration methods.
                return Task.Run(() => RecoverPasswordStatus.ConnectServerError);
            }
            return Task.Run(() =>
            {
                try
                {
                    return _miviVelClientManager.SendRecoverPasswordVerifyCode(registInfo,_currentRegistCategory,TranslateHelper.CurrentLanguage);
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError($"RegistAccount error:{ex}");
                }

                return RecoverPasswordStatus.UnknownError;
            });
        }

        /// <summary>
        /// This overload sends the verification code and the current category with the new
        /// password.
        /// </summary>
        public Task<RecoverPasswordStatus> RecoverPassword(string registInfo, string verifyCode, string password)
        {
            if (!_miviVelClientManager.IsConnected)
            {
                return Task.Run(() => RecoverPasswordStatus.ConnectServerError);
            }
            return Task.Run(() =>
            {
                try
                {
                    return _miviVelClientManager.RecoverPassword(registInfo, verifyCode, password,_currentRegistCategory);
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError($"RegistAccount error:{ex}");
                }

                return RecoverPasswordStatus.UnknownError;
            });
        }

        /// <summary>
        /// This overload sends neither a verification code nor the category.
        /// </summary>
        public Task<RecoverPasswordStatus> RecoverPassword(string registInfo, string password)
        {
            if (!_miviVelClientManager.IsConnected)
            {
                return Task.Run(() => RecoverPasswordStatus.ConnectServerError);
            }
            return Task.Run(() =>
            {
                try
                {
                    return _miviVelClientManager.RecoverPassword(registInfo, password);
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError($"RegistAccount error:{ex}");
                }

                return RecoverPasswordStatus.UnknownError;
            });
        }

        /// <summary>
        /// Nothing in this class calls it; a caller raises it once it treats recovery as
        /// successful.
        /// </summary>
        public void OnRecoverPasswordSuccessful()
        {
            RecoverPasswordSuccessful?.Invoke(this, EventArgs.Empty);
        }

        public void OnRegisterSuccessful(CurrentRegisterAccount account)
        {
            // Raised with a null sender rather than this instance.
            RegisterSuccessful?.Invoke(null, account);
        }
    }
}

/*
 * Drives the login screen, which signs in from saved account profiles, from command-line arguments
 * or from user input, and closes itself once login succeeds. The constructor subscribes to the
 * login manager's Login event and the client manager's AccountRelogin event. Without start
 * arguments, it also loads saved profiles and may log in automatically. Every path ends in
 * LoginAsync, which hands off to the login manager; the outcome comes back through OnLogin, which
 * either closes the page or maps the failure onto Status. The remember-password and auto-login
 * properties set each other, so the order they are assigned in changes the result.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using miviVel.Video.Management.Managers;
using Alsaren.IUS.Common;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Network;
using Alsaren.miviVel.Common.Client.Shared.Common.ViewModels;
using Alsaren.miviVel.Protocol.Infrastructures;
using Brushes = System.Windows.Media.Brushes;
using Path = System.IO.Path;

namespace miviVel.Video.Management.ViewModels
{
	internal class LoginPageViewModel : ModalPageViewModel, ILoginPageViewModel
	{
		#region Private Fields
        /// <summary>
        /// Null or empty means normal start-up. Otherwise AutoLoginWithCommadArgs reads
        /// option/value pairs from index 2 onward.
        /// </summary>
        private readonly string[] _startArgs;
		private readonly ILoginManager _loginManager;
        private readonly IUIManager _uiManager;
		private readonly IvCloudClientManager _miviVelClientManager;
		private string _accountName;
        private string _password;
		private bool _isRemeberPassword;
		private bool _isAutoLogin;
	    private bool _isPasswordVisible;
		private AccountProfileConfig.AccountProfile _selectedAccount;
        private LoginProccessStatus _loginProccessStatus;
		#endregion

		#region Public Properties

		/// <summary>
		/// The five failure values mapped in OnLogin mirror LoginStatus. The others are set by this
		/// class while it validates input, connects or waits.
		/// </summary>
		public enum LoginProccessStatus
		{
			/// <summary>
			/// 等待登录
			/// </summary>
			StandBy=0,
			/// <summary>
			/// 未知错误
			/// </summary>
            UnknownError,
			/// <summary>
			/// 账户名错误
			/// </summary>
			AccountNameIsIncorrect,
			/// <summary>
			/// 密码错误
			/// </summary>
			PasswordIsIncorrect,
			/// <summary>
			/// 账户被临时禁止访问
			/// </summary>
			DoNotLoginAgain,
			/// <summary>
			/// 权限不足
			/// </summary>
			InsufficientPermissions,
			/// <summary>
			/// 参数格式不正确
			/// </summary>
			IncorrectParameterFormat,
			/// <summary>
			/// 相同账户不能重复登录
			/// </summary>
			CannotLoginRepeatedly,
			/// <summary>
			/// 登录超时。
			/// </summary>
			LoginTimeout,
			/// <summary>
			/// 连接服务端失败。
			/// </summary>
			ConnectionFailure,
			/// <summary>
			/// 正在登录
			/// </summary>
			LoggingIn,
			/// <summary>
			/// 登录成功
			/// </summary>
			LoginSuccessful
		}

        public string AccountName
		{
            get { return _accountName; }
			set
			{
                if (_accountName != value)
				{
                    _accountName = value;
					// Also copied to the application-wide AccountName, so other code sees what is
					// typed here.
					AppManager.Instance.AccountName = value;
                    OnPropertyChanged(() => AccountName);
				}
			}
		}
        public string Password
        {
            get { return _password; }
            set
            {
                if (_password != value)
                {
                    _password = value;
                    OnPropertyChanged(() => Password);
                }
            }
        }
	    public bool IsRemeberPassword
		{
            get { return _isRemeberPassword; }
			set
			{
                if (_isRemeberPassword != value)
				{
                    _isRemeberPassword = value;
					// Turning off remember-password also turns off auto-login. Auto-login cannot
					// stay on without a stored password.
					if (!_isRemeberPassword)
					{
						IsAutoLogin = false;
					}
                    OnPropertyChanged(() => IsRemeberPassword);
				}
			}
		}
		public bool IsAutoLogin
		{
			get
			{
				return _isAutoLogin;
			}
			set
			{
				if (_isAutoLogin != value)
				{
					_isAutoLogin = value;
					// Turning on auto-login forces remember-password on. The equality checks in
					// both setters stop the two from calling each other endlessly.
					if (_isAutoLogin)
					{
						IsRemeberPassword = true;
					}

					OnPropertyChanged(() => IsAutoLogin);
				}
			}
		}

	    public bool IsPasswordVisible
	    {
	        get { return _isPasswordVisible; }
	        set
	        {
	            if (_isPasswordVisible != value)
	            {
	                _isPasswordVisible = value;
					OnPropertyChanged(() => IsPasswordVisible);
	            }
	        }
	    }

	    public LoginProccessStatus Status
	    {
	        get { return _loginProccessStatus; }
	        set
	        {
                if (_loginProccessStatus != value)
	            {
                    _loginProccessStatus = value;
	                OnPropertyChanged(()=>Status);
	            }
	        }
	    }

        public ObservableCollection<AccountProfileConfig.AccountProfile> AccountCandidates { get; }

		public AccountProfileConfig.AccountProfile SelectedAccount
		{
			get { return _selectedAccount; }
			set
			{
				if (_selectedAccount != value)
				{
					_selectedAccount = value;
                    // Selecting a profile fills in its stored password; clearing the selection
                    // clears the password.
                    Password = _selectedAccount?.AccountPassord;
					OnPropertyChanged(() => SelectedAccount);
				}
			}
		}
		public ButtonCommand LoginCommand { get; }

        public ButtonCommand RemoveCommand { get; }

        public ButtonCommand RegisterCommand { get; }
        public ButtonCommand PasswordVisibleCommand { get; }
        public ButtonCommand VisitorLoginCommand { get; }
        #endregion

        #region Constructor

        public LoginPageViewModel(string[] startArgs =null)
		{
			_startArgs = startArgs;
			//初始化密码显示按钮
		    _isPasswordVisible = true;

            RemoveCommand = new ButtonCommand(OnExecuteRemoveAccountProfile, "RemoveAccountProfile");

			LoginCommand = new ButtonCommand(OnExecuteLogin, "Login");
            PasswordVisibleCommand = new ButtonCommand(OnPasswordVisible, "PasswordVisible");

		    AccountCandidates = new ObservableCollection<AccountProfileConfig.AccountProfile>();
			
			_miviVelClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();
			_miviVelClientManager.AccountRelogin += OnAccountRelogin;

			_loginManager = AppManager.Instance.GetManager<ILoginManager>();
			_loginManager.Login += OnLogin;
			_uiManager = AppManager.Instance.GetManager<IUIManager>();
            // With start arguments, neither profile loading nor auto-login runs here; that path
            // goes through AutoLoginWithCommadArgs.
            if (startArgs == null || startArgs.Any() == false)
			{
				LoadAccountProfileConfig();
				TryLogin();
			}
		}

		#endregion

		#region Private Methods

		private void OnAccountRelogin(object sender, EventArgs e)
		{
			TryLogin();
		}

		private void OnLogin(object sender, LoginArgs loginArgs)
        {
            Logger.WriteLineInfo("Begin LoginPageViewModel OnLogin ");

            // An offline login counts as success whatever its status, and the page closes with the
            // Login result. Closing is marshalled to the main dispatcher because this event may
            // arrive on another thread.
            if (loginArgs.IsOffLine || loginArgs.LoginStatus == LoginStatus.Success)
            {
                Result = ModalPageResult.Login;
                AppManager.Instance.MainDispatcher.Invoke(OnClosedRequest);
            }
            else
            {
                AppManager.Instance.MainDispatcher.Invoke(
                    () =>
                    {
                        // LoginStatus values not listed here leave Status as it was, for example
                        // still LoggingIn.
                        switch (loginArgs.LoginStatus)
                        {
                            case LoginStatus.UnknownError:
                                Status = LoginProccessStatus.UnknownError;
                                break;
                            case LoginStatus.AccountNameIsIncorrect:
							   Status = LoginProccessStatus.AccountNameIsIncorrect;
                                break;
                            case LoginStatus.PasswordIsIncorrect:
                                Status = LoginProccessStatus.PasswordIsIncorrect;
                                break;
                            case LoginStatus.DoNotLoginAgain:
                                Status = LoginProccessStatus.DoNotLoginAgain;
                                break;
                            case LoginStatus.InsufficientPermissions:
                                Status = LoginProccessStatus.InsufficientPermissions;
                                break;
                        }
                    }
                ); 
            }
            Logger.WriteLineInfo("End LoginPageViewModel OnLogin ");
        }

		protected override void OnClosedRequest()
		{
			// Unsubscribe before closing so that a later relogin or login event cannot act on a
			// closed page.
			_miviVelClientManager.AccountRelogin -= OnAccountRelogin;
			_loginManager.Login -= OnLogin;
			base.OnClosedRequest();
		}

	    private async void TryLogin()
	    {
			// Logs in offline, and only when a saved profile was selected and it had auto-login
			// enabled.
			if (SelectedAccount != null && IsAutoLogin)
			{
				await LoginAsync(true);
			}
		}

		/// <summary>
		/// 使用启动参数自动登录
		/// </summary>
		/// <returns></returns>
		/// 格式：-u admin -p 111111
		public async Task AutoLoginWithCommadArgs()
        {
            try
            {
                var current = Process.GetCurrentProcess();
                var processes = Process.GetProcessesByName(current.ProcessName);
                // Looks for another process with the same name that started at or before this one,
                // kills the first match found and stops looking.
                foreach (var process in processes)
                {
                    if (process.Id == current.Id)
                    {
                        continue;
                    }
                    if ((process.StartTime - current.StartTime).TotalMilliseconds <= 0)
                    {
                        process.Kill();
                        break;
                    }
                }

                //解析启动参数
                var args = new Dictionary<string, string>();
                // Reads pairs starting at index 2, with keys lowercased and values left as they
                // are. For example, [a0, a1, "-U", "bob", "-p", "pw"] gives {"-u": "bob", "-p":
                // "pw"}. An odd count, a repeated key or a missing "-u" or "-p" throws, and the
                // catch below turns that into IncorrectParameterFormat.
                for (var i = 2; i < _startArgs.Length; i = i + 2)
                {
                    args.Add(_startArgs[i].ToLower(), _startArgs[i + 1]);
                }

                AccountName = args["-u"];
                Password = args["-p"];

                if (string.IsNullOrWhiteSpace(AccountName) || string.IsNullOrWhiteSpace(Password))
                {
                    Status = LoginProccessStatus.IncorrectParameterFormat;
                    return;
                }

                // Setting auto-login first also forces remember-password on, so the next line only
                // confirms it.
                IsAutoLogin = true;
                IsRemeberPassword = true;
            
                // When not connected, the fields are filled in but no login is started here.
                if (_miviVelClientManager.IsConnected)
                {
                    await LoginAsync();
                    Logger.WriteLineInfo("Login video management, the args is :[" + _startArgs[0] + "] [" + _startArgs[1] + "] [" + AccountName + "]");
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(string.Format("Start with commandArgs failed, the args is :{0}, exception is :{1}", _startArgs, ex));
                Status = LoginProccessStatus.IncorrectParameterFormat;
            }
           
        }

		private void OnExecuteRemoveAccountProfile(object param)
		{
			AccountProfileConfig.AccountProfile profile = param as AccountProfileConfig.AccountProfile;
			// Only a real profile is removed from persistent storage. The selection and password
			// are cleared in either case, and removing null from the collection does nothing.
			if (profile != null)
			{
				_loginManager.RemoveAccountProfile(profile.AccountId);
			}
			SelectedAccount = null;
		    AccountCandidates.Remove(profile);
            Password = null;
		}

        private void LoadAccountProfileConfig()
        {

            var configItem = _loginManager.AccountProfileConfig.AccountProfileItem;
            if (configItem == null) return;


	        // Newest login comes first. LoginTime values that were never set are stamped with the
	        // current time after sorting, so they do not move in this pass. Profiles without an
	        // account name are not offered.
	        foreach (var profile in configItem.Profiles.OrderByDescending(f => f.LoginTime))
	        {
                if (profile.LoginTime == DateTime.MinValue)
                {
                    profile.LoginTime = DateTime.Now;
                }

                if (string.IsNullOrEmpty(profile.AccountName)==false)
                {
                    AccountCandidates.Add(profile);
                }
	        }

            var lastLoginAccount =configItem.ProfileOfLastLogin;
            if (lastLoginAccount != null)
            {
                // The last-login profile is matched by AccountId among the candidates, so one
                // without an account name is not selected.
                SelectedAccount = AccountCandidates.FirstOrDefault(x => x.AccountId == lastLoginAccount.AccountId);
                if (SelectedAccount != null)
                {
                    AccountName = SelectedAccount.AccountName;
                    Password = SelectedAccount.AccountPassord;
                    // Auto-login is assigned before remember-password, so the stored remember flag
                    // wins. With AutoLogin true and IsRememberPassword false, the first line sets
                    // remember on, and the second sets it off again, which also clears auto-login.
                    IsAutoLogin = SelectedAccount.AutoLogin;
                    IsRemeberPassword = SelectedAccount.IsRememberPassword;
                }
            }
		}

        private async void OnExecuteLogin(object o)
		{
            if (_miviVelClientManager.IsConnected)
            {
                await LoginAsync();
            }
            else
			{

				var configItem = _loginManager.AccountProfileConfig;
				AccountProfileConfig.AccountProfile offlineLoginItem =null;
				if (configItem != null && configItem.AccountProfileItem != null)
				{
					// Offline login is allowed only when a saved profile matches the typed name
					// and password exactly and has auto-login enabled; otherwise ConnectionFailure
					// is reported.
					offlineLoginItem =configItem.AccountProfileItem.Profiles.FirstOrDefault(x => x.AccountName == AccountName && x.AccountPassord == Password && x.AutoLogin);
				}

				if (offlineLoginItem != null)
				{
					await LoginAsync(true);
				}
				else
				{
					Status = LoginProccessStatus.ConnectionFailure;
				}
			}
		}

		private async Task LoginAsync(bool isOffLine=false)
        {
            Status = LoginProccessStatus.LoggingIn;
	        try
	        {
                IsBusy = true;
                // Looks up the process recorded for the last login among running processes with
                // this program's name. If that process is still alive and was logged in with the
                // same account name, the login is refused.
                var profile = _loginManager.ProfileOfLastLogin;
                var id=0;
                var process = Process.GetCurrentProcess();
                id = process.Id;
                var lastProcess = Process.GetProcessesByName(process.ProcessName).FirstOrDefault(x=>profile != null && x.Id == profile.ProcessId);
                if (profile != null && lastProcess!=null && profile.AccountName == AccountName)
                {
                    Status = LoginProccessStatus.CannotLoginRepeatedly;
                    return;
                }
                // Passes this process's id along with the credentials and flags. The result is not
                // returned here; it arrives through the Login event handled by OnLogin.
                await _loginManager.LoginAsync(id,AccountName, Password, LoginSource.UIManagement, IsRemeberPassword, IsAutoLogin,isOffLine);
		    }
		    catch (ConnectionTimeoutException ex)
		    {
			    Logger.WriteLineError($"Login failed :{ex}");
			    // A timeout gets its own status; any other exception becomes UnknownError.
			    Status = LoginProccessStatus.LoginTimeout;
		    }
	        catch (Exception ex)
	        {
	            Logger.WriteLineError($"Login failed :{ex}");
                Status = LoginProccessStatus.UnknownError;
            }

            finally
            {
			    // Runs on every path, including the early return for a repeated login, so the busy
			    // state is always cleared.
			    IsBusy = false;
		    }
        }
        private void OnPasswordVisible(object o)
        {
             IsPasswordVisible = !IsPasswordVisible;
        }
		#endregion
	}

}

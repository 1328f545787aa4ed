/*
 * Drives a login page: it holds the account name, password, verification code and option flags
 * bound to the view, checks them, and hands the sign-in to the login manager on a background
 * thread, then turns the manager's Login event into a LoginProccessStatus. Saved profiles fill the
 * account list and can start an auto login during construction, while startup arguments replace
 * that path and may sign in directly. In all-in-one or Carotid OEM builds, Status, AccountName and
 * SelectedAccount also keep per-account wrong-password counts and a lock countdown, with lock
 * times arriving through the configuration manager's AccountLockChanged event. Every handler the
 * constructor subscribes is removed again in OnClosedRequest, and many UI updates made from
 * background threads pass through the platform main dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Alsaren.IUS.Common;
using Alsaren.IUS.Common.Client;
using Alsaren.IUS.Common.Client.Enums;
using Alsaren.IUS.Common.Client.Interfaces;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Network;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.IUS.Common.Utilities;
using Alsaren.miviVel.Common.Client.Common;
using Alsaren.miviVel.Common.Client.Common.Interfaces;
using Alsaren.miviVel.Common.Client.Common.ViewModels.RecoverPassword;
using Alsaren.miviVel.Common.Client.Common.ViewModels.RegisterAccount;
using Alsaren.miviVel.Common.Client.Managers;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Page;
using Alsaren.miviVel.Common.Client.Managers.Local;
using Alsaren.miviVel.Common.Client.Plugins.Account.Interfaces;
using Alsaren.miviVel.Common.Client.Plugins.Account.ViewModels;
using Alsaren.miviVel.Common.Client.Plugins.FrontPage.Interfaces;
using Alsaren.miviVel.Common.Client.Plugins.FrontPage.ViewModels;
using Alsaren.miviVel.Common.Client.Plugins.System.Interfaces;
using Alsaren.miviVel.Common.Client.Plugins.System.ViewModels;
using Alsaren.miviVel.Protocol.Infrastructures;
using ModalPageResult = Alsaren.miviVel.Common.Client.Shared.Common.ViewModels.ModalPageResult;

namespace Alsaren.miviVel.Common.Client.Common.ViewModels
{
    /// <summary>
    /// Closing goes through the base ModalPageViewModel: OnLogin sets Result to Cancel and calls
    /// OnClosedRequest when an offline sign-in is reported, and that override detaches this page
    /// from the managers first.
    /// </summary>
    public class LoginPageViewModel : ModalPageViewModel, ILoginPageViewModel
    {
        #region field

        /// <summary>
        /// Values shown to the user for the current attempt. They are set by local checks in
        /// OnExecuteLogin and LoginAsync, by the startup-argument parser, and by OnLogin, which
        /// maps the login manager's LoginStatus and LoginResult onto these names.
        /// </summary>
        public enum LoginProccessStatus
        {
            /// <summary>
            /// Idle is restored when a lock ends, when the lock is cleared by typing a new name,
            /// and when another saved account is picked.
            /// </summary>
            Idle,
            Unknown,
            Success,
            WrongAccount,
            WrongPassword,
            DuplicateLogin,
            ApplyInfoNotConfirm,
            Logining,
            ConnectServerFailed,
            CommandArgsFormatError,
            CanNotDuplicateLogin,
            ConnectionTmeout,
            LoginTimeout,
            VersionTooLow,
            PasswordCannotBeEmpty,
            WrongVerifyCode,
        }

        /// <summary>
        /// Countdown timer for resending a verification code. It ticks every second and is separate
        /// from _timer, which drives the account lock countdown.
        /// </summary>
        private System.Timers.Timer timer = new System.Timers.Timer(1000);
        /// <summary>
        /// Seconds left before the code button is enabled again. PerformCountdown counts it down
        /// and resets it to 60 when it reaches zero.
        /// </summary>
        private int time = 60;

        /// <summary>
        /// A non-empty array sends the constructor down the startup-argument path instead of
        /// loading saved profiles and trying an auto login.
        /// </summary>
        private readonly string[] _startArgs;

        private readonly ILoginManager _loginManager;
        private readonly IPlatformManager _platformManager;
        private readonly ISystemManager _systemManager;
        private readonly ILocalDataManager _localDataManager;
        private readonly IUIManager _uiManager;
        private readonly IvCloudClientManager _miviVelClientManager;
        private readonly IRegisterAccountManager _registerAccountManager;
        private readonly IClientConfigurationManager _clientConfigurationManager;

        private string _accountName;
        private string _password;
        private bool _isRemeberPassword;
        private bool _isAutoLogin;
        private bool _isPasswordVisible;
        private bool _isAgreePrivacyPolicyChecked;
        private AccountProfile _selectedAccount;
        private LoginProccessStatus _loginProccessStatus;
        private FasterUId _leafId;

        private int _passwordWrongTimes;
        /// <summary>
        /// Wrong-password counts keyed by account id: the selected profile's AccountId, or
        /// AccountName joined with the server address when no profile is selected. Status
        /// increments an entry and clears it on success, and TriggerRemainingTime clears it when a
        /// lock runs out.
        /// </summary>
        private IDictionary<string, int> _accountPasswordWrongTimesDic;
        private bool _isLocked;
        /// <summary>
        /// Seconds left on the lock, taken from the AccountLockChanged payload and decreased once
        /// per tick of _timer.
        /// </summary>
        private int _remainingTime;
        private System.Timers.Timer _timer;
        /// <summary>
        /// Kept in a field so that the same delegate instance that Locked adds to _timer.Elapsed
        /// can be removed later by AccountName, SelectedAccount and TriggerRemainingTime.
        /// </summary>
        private System.Timers.ElapsedEventHandler _elapsedEventHandler;
        /// <summary>
        /// One document page instance shared by the usage-protocol and privacy-policy commands, so
        /// both switch the same page instead of opening a second one.
        /// </summary>
        private UserDocumentPageViewModel _userDocumentPageViewModel;
        /// <summary>
        /// Phone number from GetUserLoginAuthType. It fills the "code sent" hint and is passed to
        /// the automatic-login verification page.
        /// </summary>
        private string _phone;
        private string _verificationCode;
        private bool _isShowVerificationCode;
        /// <summary>
        /// Set to true when a verification code is requested. TryLogin reads it to decide whether
        /// to open the page where the code is entered.
        /// </summary>
        private bool _isSendVerifyCode;

        #endregion field

        #region property

        public string AccountName
        {
            get => _accountName;
            // The name is stored and announced only when it differs. The auth-type lookup below
            // runs on every non-null assignment, even when the value is unchanged.
            set
            {
                if (_accountName != value)
                {
                    _accountName = value;
                    // Lock handling applies only to all-in-one or Carotid OEM builds, and the same
                    // condition guards it in Status, SelectedAccount and OnExecuteLogin.
                    if (_clientConfigurationManager.IsAllInOneVersion || _platformManager.IsCarotidOem)
                    {
                        // A lock shown for the previous name is cleared before the new name is
                        // reported. The handler is detached and the timer stopped before Locked is
                        // set to false, because that setter does not stop anything when cleared.
                        if (Locked)
                        {
                            Status = LoginProccessStatus.Idle;
                            _timer.Elapsed -= _elapsedEventHandler;
                            _timer?.Stop();
                            Locked = false;
                        }
                        var serverAddress = AppManager.Instance.GetManager<IClientServerConfigManager>().ServerAddress;
                        // Example: with no profile selected, name "bob" and server address "srv"
                        // the id is "bobsrv". With a profile selected, its AccountId is used
                        // whatever the typed name.
                        var accoutId = SelectedAccount == null ? value + serverAddress : SelectedAccount.AccountId;
                        // Passes the id and typed name to the configuration manager. This page
                        // learns of a lock only through its AccountLockChanged subscription, which
                        // fills _remainingTime and sets Locked.
                        _clientConfigurationManager.InvokeCurrentAccountLock(accoutId, value);
                    }
                    OnPropertyChanged(() => AccountName);
                }
                // For the APP login source, every account name decides whether a verification code
                // is required and which phone it goes to. OnLeafChanged repeats this when the
                // connection leaf changes.
                if (value != null && _platformManager.LoginSource == LoginSource.APP)
                {
                    var loginAuthInfo = _miviVelClientManager.GetUserLoginAuthType(value);
                    IsShowVerificationCode = loginAuthInfo.AuthType == LoginAuthType.VerifyCode;
                    _phone = loginAuthInfo.Phone;
                }
            }
        }

        public bool Locked
        {
            get => _isLocked;
            // Setting true creates the timer and its handler the first time, starts a one-second
            // timer and subscribes the handler. Setting false only stores the flag and notifies,
            // so callers detach and stop the timer themselves before clearing it.
            set
            {
                _isLocked = value;
                if (_isLocked)
                {
                    if (_timer == null)
                    {
                        _timer = new System.Timers.Timer();
                    }
                    if (_elapsedEventHandler == null)
                    {
                        _elapsedEventHandler = new System.Timers.ElapsedEventHandler(TriggerRemainingTime);
                    }

                    _timer.Enabled = true;
                    _timer.Interval = 1000;
                    _timer.Start();
                    _timer.Elapsed += _elapsedEventHandler;
                }
                OnPropertyChanged(() => Locked);
            }
        }

        /// <summary>
        /// Runs on a timer thread once per second. Example: with _remainingTime at 2, the first
        /// tick leaves 1, and the second reaches 0, which resets Status to Idle, stops the timer,
        /// clears Locked and zeroes the wrong-password count for the current account id.
        /// </summary>
        private void TriggerRemainingTime(object sender, System.Timers.ElapsedEventArgs e)
        {
            _remainingTime--;
            if (_remainingTime == 0)
            {
                Status = LoginProccessStatus.Idle;
                _timer.Elapsed -= _elapsedEventHandler;
                _timer?.Stop();
                Locked = false;
                var serverAddress = AppManager.Instance.GetManager<IClientServerConfigManager>().ServerAddress;
                var accoutId = SelectedAccount == null ? AccountName + serverAddress : SelectedAccount.AccountId;
                // Assigning through the indexer adds the key when it is missing, so this works
                // even if the account never had a counted failure.
                _accountPasswordWrongTimesDic[accoutId] = 0;
            }

            // Raised on every tick so that the countdown text follows the seconds, including the
            // final tick where it becomes empty.
            OnPropertyChanged(() => RemainingLockedTime);
        }

        public string RemainingLockedTime
        {
            // Example: 125 seconds gives minutes 2 and seconds 5, padded to "05", so the text is
            // the translated prefix, a space, "2 : 05" and the translated suffix. Zero seconds
            // returns an empty string, which hides the message.
            get
            {
                if (_remainingTime == 0)
                {
                    return string.Empty;
                }
                else
                {
                    var minutes = _remainingTime / 60;
                    var seconds = _remainingTime % 60;
                    var secondStr = seconds < 10 ? "0" + seconds.ToString() : seconds.ToString();
                    var second = minutes + " : " + secondStr;
                    return TranslateHelper.Translate("WrongPasswordAttempMax") + " " + second + TranslateHelper.Translate("Retrytempt");
                }
            }
        }

        /// <summary>
        /// Read from the manager on each access, not from the cached _clientConfigurationManager
        /// field.
        /// </summary>
        public bool IsAllInOneVersion => AppManager.Instance.GetManager<IClientConfigurationManager>().IsAllInOneVersion;

        /// <summary>
        /// Set once in the constructor from whether the configuration is the cloud version.
        /// </summary>
        public bool CanRegisterUser { get; set; }

        public string Password
        {
            get => _password;
            set
            {
                if (_password != value)
                {
                    _password = value;
                    OnPropertyChanged(() => Password);
                }
            }
        }

        public string VerificationCode
        {
            get => _verificationCode;
            set
            {
                if (_verificationCode != value)
                {
                    _verificationCode = value;
                    OnPropertyChanged(() => VerificationCode);
                }
            }
        }

        /// <summary>
        /// Raised with the new value before PropertyChanged, only when the flag actually changes.
        /// </summary>
        public event Action<bool> IsShowVerificationCodeChanged;

        public bool IsShowVerificationCode
        { 
            get => _isShowVerificationCode; 
            set
            {
                if (_isShowVerificationCode != value)
                {
                    _isShowVerificationCode = value;
                    IsShowVerificationCodeChanged?.Invoke(value);
                    OnPropertyChanged(() => IsShowVerificationCode);
                }
            }
        }

        public bool IsRemeberPassword
        {
            get => _isRemeberPassword;
            set
            {
                // Clearing "remember password" also clears auto login, since auto login needs a
                // stored password. The two setters call each other, and their change checks stop
                // the recursion after one round.
                if (_isRemeberPassword != value)
                {
                    _isRemeberPassword = value;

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
            get => _isAutoLogin;
            set
            {
                // Example: turning auto login on while remember is off sets remember to true. That
                // setter sees a true value and leaves auto login alone, so the chain ends there.
                if (_isAutoLogin != value)
                {
                    _isAutoLogin = value;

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
            get => _isPasswordVisible;
            set
            {
                if (_isPasswordVisible != value)
                {
                    _isPasswordVisible = value;
                    OnPropertyChanged(() => IsPasswordVisible);
                }
            }
        }

        public bool IsAgreePrivacyPolicyChecked
        {
            get => _isAgreePrivacyPolicyChecked;
            set
            {
                if (_isAgreePrivacyPolicyChecked != value)
                {
                    _isAgreePrivacyPolicyChecked = value;
                    OnPropertyChanged(() => IsAgreePrivacyPolicyChecked);
                }
            }
        }

        /// <summary>
        /// True only when the current language name is exactly "Chinese".
        /// </summary>
        public bool IsChinese => TranslateHelper.CurrentLanguage == "Chinese";

        public LoginProccessStatus Status
        {
            get => _loginProccessStatus;
            set
            {
                // Returns early on an equal value, so a WrongPassword is counted only when the
                // previous status differed. LoginAsync sets Logining before each attempt, which
                // lets every failed attempt reach the counter below.
                if (_loginProccessStatus != value)
                {
                    if (_clientConfigurationManager.IsAllInOneVersion || _platformManager.IsCarotidOem)
                    {
                        var serverAddress = AppManager.Instance.GetManager<IClientServerConfigManager>().ServerAddress;
                        // The same account-id rule as AccountName, so the counter and the lock
                        // requests refer to the same key.
                        var accoutId = SelectedAccount == null ? AccountName + serverAddress : SelectedAccount.AccountId;
                        if (value == LoginProccessStatus.WrongPassword)
                        {
                            // Example: the first WrongPassword for an id adds it with 1. The
                            // second raises it to 2, and the third reaches 3 and asks the
                            // configuration manager for a lock with the extra true argument. Later
                            // failures keep counting without asking again.
                            if (_accountPasswordWrongTimesDic.ContainsKey(accoutId))
                            {
                                _accountPasswordWrongTimesDic[accoutId]++;

                                if (_accountPasswordWrongTimesDic[accoutId] == 3) //第三次输入锁定
                                {
                                    _clientConfigurationManager.InvokeCurrentAccountLock(accoutId, AccountName, true);
                                }
                            }
                            else
                            {
                                _accountPasswordWrongTimesDic.Add(accoutId, 1);
                            }
                        }

                        // A successful login clears the count for that account, so later failures
                        // start again from one.
                        if (value == LoginProccessStatus.Success)
                        {
                            if (_accountPasswordWrongTimesDic.ContainsKey(accoutId))
                            {
                                _accountPasswordWrongTimesDic[accoutId] = 0;
                            }
                        }
                    }

                    // The new value is stored only after counting, so the counter uses the account
                    // id that was current when the result arrived.
                    _loginProccessStatus = value;
                    OnPropertyChanged(() => Status);
                }
            }
        }

        /// <summary>
        /// Filled by LoadAccountProfileConfig with the most recent login first.
        /// OnExecuteRemoveAccountProfile takes entries out again.
        /// </summary>
        public ObservableCollection<AccountProfile> AccountCandidates { get; }

        public AccountProfile SelectedAccount
        {
            get => _selectedAccount;
            set
            {
                // Picking another saved account clears any lock countdown and status left from the
                // previous one, then asks the configuration manager about the new account's lock.
                // The saved password is copied only when remember-password is on.
                if (_selectedAccount != value)
                {
                    _selectedAccount = value;

                    if (_clientConfigurationManager.IsAllInOneVersion || _platformManager.IsCarotidOem)
                    {
                        // Cleared before the timer is stopped, so the flag and the visible lock
                        // message drop together. _remainingTime is reset and announced so the
                        // countdown text empties at once.
                        Locked = false;
                        if (_timer != null)
                        {
                            _timer.Elapsed -= _elapsedEventHandler;
                            _timer.Stop();
                        }

                        _remainingTime = 0;
                        OnPropertyChanged(() => RemainingLockedTime);
                        Status = LoginProccessStatus.Idle;

                        if (_selectedAccount != null)
                        {
                            _clientConfigurationManager.InvokeCurrentAccountLock(_selectedAccount.AccountId, AccountName);
                        }
                    }

                    if (IsRemeberPassword)
                    {
                        // A null selection gives a null password, which also clears the field when
                        // a profile is removed.
                        Password = _selectedAccount?.AccountPassord;
                    }

                    OnPropertyChanged(() => SelectedAccount);
                }
            }
        }

        public ButtonCommand LoginCommand { get; }

        public ButtonCommand RemoveCommand { get; }

        public ButtonCommand RegisterCommand { get; }

        public ButtonCommand PasswordVisibleCommand { get; }

        public ButtonCommand VisitorLoginCommand { get; }

        public ButtonCommand ServerCommand { get; }

        public ButtonCommand FlushdnsCommand { get; }

        public ButtonCommand RecoverPasswordCommand { get; }

        public ButtonCommand FixNetworkSettingCommand { get; }

        public ButtonCommand RouterSettingCommand { get; }

        public ICommand ViewUsageProtocolCommand { get; set; }
        public ICommand ViewPrivacyPolicyCommand { get; set; }

        public ButtonCommand GetVerifyCodeCommand { get; }
        #endregion property

        #region constructor

        /// <summary>
        /// Managers are resolved and the counters dictionary is created before either start path
        /// runs, because the AccountName, Status and SelectedAccount setters read
        /// _clientConfigurationManager, _platformManager and _accountPasswordWrongTimesDic.
        /// </summary>
        public LoginPageViewModel(string[] startArgs = null)
            : base()
        {
            _localDataManager = AppManager.Instance.GetManager<ILocalDataManager>();
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            _systemManager = AppManager.Instance.GetManager<ISystemManager>();
            var clientConfigurationManager = AppManager.Instance.GetManager<IClientConfigurationManager>();
            // Registration is offered only in the cloud version.
            CanRegisterUser = clientConfigurationManager.IsCloudVersion;
            _startArgs = startArgs;
            // The password starts out visible, and OnPasswordVisible flips this flag.
            _isPasswordVisible = true;

            RemoveCommand = new ButtonCommand(OnExecuteRemoveAccountProfile, nameof(TranslateKeyOfViewModel.RemoveAccountProfile));
            LoginCommand = new ButtonCommand(OnExecuteLogin, nameof(TranslateKeyOfViewModel.Login));
            RegisterCommand = new ButtonCommand(OnOpenRegisterPage, nameof(TranslateKeyOfViewModel.Register));
            PasswordVisibleCommand = new ButtonCommand(OnPasswordVisible, nameof(TranslateKeyOfViewModel.PasswordVisible));
            VisitorLoginCommand = new ButtonCommand(OnVisitorLogin, nameof(TranslateKeyOfViewModel.VisitorLogin));
            ServerCommand = new ButtonCommand(OnServerSetting, nameof(TranslateKeyOfViewModel.Server));
            FlushdnsCommand = new ButtonCommand(OnFlushdns, nameof(TranslateKeyOfViewModel.Flushdns));
            RecoverPasswordCommand = new ButtonCommand(OnRecoverPassword, nameof(TranslateKeyOfViewModel.RecoverPassword));
            FixNetworkSettingCommand = new ButtonCommand(FixNetworkSetting, nameof(TranslateKeyOfViewModel.FixNetworkSetting));
            ViewUsageProtocolCommand = new ButtonCommand(OnViewUsageProtocol);
            ViewPrivacyPolicyCommand = new ButtonCommand(OnViewPrivacyPolicy);
            // Unlike the other commands, this one receives already translated text, because
            // PerformCountdown later overwrites its Description with translated strings.
            GetVerifyCodeCommand = new ButtonCommand(OnGetVerifyCode, TranslateHelper.Translate(nameof(TranslateKeyOfViewModel.GetVerifyCode)));
            RouterSettingCommand = new ButtonCommand(OnRouterSetting);
            AccountCandidates = new ObservableCollection<AccountProfile>();
            _miviVelClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();
            // These subscriptions stay active until OnClosedRequest removes them.
            _miviVelClientManager.AccountRelogin += OnAccountRelogin;
            _miviVelClientManager.LeafChanged += OnLeafChanged;
            _loginManager = AppManager.Instance.GetManager<ILoginManager>();
            _loginManager.Login += OnLogin;
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
            _registerAccountManager = AppManager.Instance.GetManager<IRegisterAccountManager>();
            _clientConfigurationManager = AppManager.Instance.GetManager<IClientConfigurationManager>();
            _registerAccountManager.RegisterSuccessful += OnRegisterSuccessful;
            // Captures the current leaf id when the page is built.
            _leafId = _miviVelClientManager.Leaf.Id;
            _accountPasswordWrongTimesDic = new Dictionary<string, int>();

            // The startup-argument path skips loading lock info, subscribing to lock changes and
            // reading saved profiles, so no auto login from a profile happens there.
            if (startArgs != null && startArgs.Any())
            {
                AutoLoginWithCommadArgs();
            }
            else
            {
                // Lock info is loaded and the handler attached before profiles are read, so a lock
                // reported while LoadAccountProfileConfig selects the last account already reaches
                // OnCurrentAccountLocked.
                _clientConfigurationManager.LoadAccountLockInfo();
                _clientConfigurationManager.AccountLockChanged += OnCurrentAccountLocked;

                LoadAccountProfileConfig();

                // Runs after the profiles load because TryLogin depends on SelectedAccount and
                // IsAutoLogin, which that load sets.
                TryLogin();
            }
        }

        private void OnLeafChanged()
        {
            // Same lookup as in the AccountName setter. It refreshes whether a verification code
            // is needed when the connection leaf changes under an already typed name.
            if (AccountName != null && _platformManager.LoginSource == LoginSource.APP)
            {
                var loginAuthInfo = _miviVelClientManager.GetUserLoginAuthType(AccountName);
                IsShowVerificationCode = loginAuthInfo.AuthType == LoginAuthType.VerifyCode;
                _phone = loginAuthInfo.Phone;
            }
        }

        private async void OnGetVerifyCode(object obj)
        {
            await GetVerifyCode(false);
        }

        /// <summary>
        /// The code request is started on the thread pool and not awaited, so the returned task is
        /// already complete and a request failure never reaches the caller. The button is disabled
        /// and the one-second countdown started right away, and the hint is shown only for a manual
        /// request.
        /// </summary>
        private Task GetVerifyCode(bool isAuto = false)
        {
            Logger.WriteLineInfo("LoginPageViewModel GetVerifyCode.");
            Task.Run(() => _miviVelClientManager.GetTowFactorVerifyCode(AccountName));
            _isSendVerifyCode = true;
            GetVerifyCodeCommand.IsEnabled = false;
            // Each call adds a handler, and PerformCountdown removes it when the count reaches
            // zero. The disabled button prevents a second manual request until then.
            timer.Elapsed += new System.Timers.ElapsedEventHandler(PerformCountdown);
            timer.Start();
            if (!isAuto)
            {
                _uiManager.ShowHintMessage(string.Format(TranslateHelper.Translate(nameof(TranslateKeyOfViewModel.SuccessedToSendTheVerificationCode)), _phone));
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Timer ticks come from a pool thread, so command text and state are changed through the
        /// main dispatcher. Starting from 60, the label shows 60 down to 1 over sixty ticks, and
        /// the sixty-first tick restores the button and resets the count.
        /// </summary>
        private void PerformCountdown(object sender, System.Timers.ElapsedEventArgs e)
        {
            _platformManager.MainDispatcher.Invoke(() =>
            {
                if (time == 0)
                {
                    GetVerifyCodeCommand.Description = TranslateHelper.Translate(nameof(TranslateKeyOfViewModel.GetVerifyCode));
                    GetVerifyCodeCommand.IsEnabled = true;
                    time = 60;
                    timer.Stop();
                    // A new delegate for the same method and target compares equal, so this
                    // detaches the handler that GetVerifyCode added.
                    timer.Elapsed -= new System.Timers.ElapsedEventHandler(PerformCountdown);
                }
                else
                {
                    GetVerifyCodeCommand.Description = string.Format(TranslateHelper.Translate(nameof(TranslateKeyOfViewModel.RetryAfterSeconds)), time);
                    time--;
                }
            });
        }

        private void OnRouterSetting(object obj)
        {
            // Opened without awaiting, so the command returns as soon as the page is requested.
            AppManager.Instance.GetManager<IUIManager>().ShowPage<IRouterSettingPageViewModel>(new RouterSettingViewModel(), false);
        }

        private void OnCurrentAccountLocked(object sender, string e)
        {
            // The event payload is the lock length in seconds; a non-numeric string makes
            // int.Parse throw here. Example: "90" locks the page and the countdown shows "1 : 30".
            _remainingTime = int.Parse(e);
            Locked = true;
        }

        private async void OnRecoverPassword(object obj)
        {
            // Async void handlers have no caller to catch errors, so failures opening the page are
            // caught and logged here.
            try
            {
                await _uiManager.ShowPageAsync<IRecoverPasswordPageViewModel>(new RecoverPasswordPageViewModel(), false, true);
            }
            catch (Exception e)
            {
                Logger.WriteLineError(string.Format("Open recover password page failed:{0}", e));
            }
        }

        private async void OnServerSetting(object obj)
        {
            try
            {
                await _uiManager.ShowPageAsync<IServerSettingPageViewModel>(new ServerSettingPageViewModel(false), false, true);
            }
            catch (Exception e)
            {
                Logger.WriteLineError(string.Format("Open server setting page failed:{0}", e));
            }
        }

        private async void OnFlushdns(object obj)
        {
            try
            {
                // Busy is shown for the whole run, and the finally block clears it even if the
                // command throws.
                IsBusy = true;
                await Task.Run(() =>
                {
                    var flushDnsCommand = "ipconfig /flushdns";
                    // The command runs on the thread pool. Any non-blank output counts as success,
                    // and blank output as failure.
                    var flushDnsResult = _systemManager.DoCmd(flushDnsCommand);
                    if (!string.IsNullOrWhiteSpace(flushDnsResult))
                    {
                        _uiManager.ShowHintMessage(nameof(TranslateKeyOfViewModel.OperationSucceed));
                    }
                    else
                    {
                        _uiManager.ShowHintMessage(nameof(TranslateKeyOfViewModel.OperationFailed));
                    }
                });
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"fixd network failed ex{ex}");
                _uiManager.ShowHintMessage(nameof(TranslateKeyOfViewModel.OperationFailed));
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async void OnVisitorLogin(object obj)
        {
            // Visitor login is offered only while connected. Otherwise the status reports a failed
            // server connection and no dialog appears.
            if (_miviVelClientManager.IsConnected)
            {
                var mbResult = await _uiManager.ShowMessageBoxAsync(nameof(TranslateKeyOfViewModel.Prompt), nameof(TranslateKeyOfViewModel.VisitorLoginPrompt), okButton: nameof(TranslateKeyOfViewModel.ContinueVisitorLogin), cancelButton: nameof(TranslateKeyOfViewModel.Cancel));

                if (mbResult == MessageBoxResult.Ok)
                {
                    // Set before the call so a previous status is replaced by Logining while the
                    // visitor login runs.
                    Status = LoginProccessStatus.Logining;
                    try
                    {
                        IsBusy = true;

                        await _loginManager.VisitorLoginAsync(_platformManager.LoginSource);
                    }
                    catch (ConnectionTimeoutException cte)
                    {
                        Logger.WriteLineError(string.Format("Login failed :{0}", cte));
                        Status = LoginProccessStatus.ConnectionTmeout;
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLineError(string.Format("Login failed :{0}", ex));
                        Status = LoginProccessStatus.Unknown;
                    }
                    finally
                    {
                        // After any visitor login attempt, a later successful registration no
                        // longer fills in the form and logs in.
                        _registerAccountManager.RegisterSuccessful -= OnRegisterSuccessful;
                        IsBusy = false;
                    }
                }
            }
            else
            {
                Status = LoginProccessStatus.ConnectServerFailed;
            }
        }

        private void OnAccountRelogin(object sender, EventArgs e)
        {
            // TryLogin only acts when a saved account is selected and auto login is on, so a
            // relogin request does nothing otherwise.
            TryLogin();
        }

        private void OnLogin(object sender, LoginArgs loginArgs)
        {
            Logger.WriteLineInfo($"Begin LoginPageViewModel OnLogin ");
            var platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            // An offline session, requested or reported, closes the page with a Cancel result and
            // shows the offline hint when the client is not connected. All other outcomes stay on
            // the page with a status.
            if (loginArgs.IsOffLine || loginArgs.LoginStatus == LoginStatus.OffLineSuccessful)
            {
                Result = ModalPageResult.Cancel;
                platformManager.MainDispatcher.Invoke(() =>
                {
                    OnClosedRequest();
                    MainPageViewModel.OfflineHint.IsVisible = !_miviVelClientManager.IsConnected;
                });
            }
            else
            {
                platformManager.MainDispatcher.Invoke(async () =>
                {
                    // LoginStatus is checked first for timeout, version and verification-code
                    // failures. Only for any other status does LoginResult decide the status
                    // shown.
                    switch (loginArgs.LoginStatus)
                    {
                        case LoginStatus.LoginTimeout:
                            Status = LoginProccessStatus.LoginTimeout;
                            break;
                        case LoginStatus.VersionTooLow:
                            Status = LoginProccessStatus.VersionTooLow;
                            break;
                        case LoginStatus.WrongVerifyCode:
                            Status = LoginProccessStatus.WrongVerifyCode;
                            break;
                        default:
                            switch (loginArgs.LoginResult)
                            {
                                case LoginResult.Unknown:
                                    Status = LoginProccessStatus.Unknown;
                                    break;
                                case LoginResult.WrongAccount:
                                    Status = LoginProccessStatus.WrongAccount;
                                    break;
                                case LoginResult.WrongPassword:
                                    Status = LoginProccessStatus.WrongPassword;
                                    // After a wrong password, the remaining attempts from the
                                    // last-login profile are shown as a hint.
                                    ShowLoginFialCount();
                                    break;
                                case LoginResult.DuplicateLogin:
                                    Status = LoginProccessStatus.DuplicateLogin;
                                    break;
                                case LoginResult.ApplyInfoNotConfirm:
                                    Status = LoginProccessStatus.ApplyInfoNotConfirm;
                                    break;
                                case LoginResult.ConnectServerFailed:
                                    Status = LoginProccessStatus.ConnectServerFailed;
                                    break;
                                case LoginResult.ConnectionTmeout:
                                    Status = LoginProccessStatus.ConnectionTmeout;
                                    break;
                                case LoginResult.Success:
                                    {
                                        Status = LoginProccessStatus.Success;
                                        // On success a two-button box is shown. Choosing its
                                        // cancel button, labelled "RegisterNow", opens the
                                        // registration page, and the other button leaves the page
                                        // as it is.
                                        var registerResult = await _uiManager.ShowMessageBoxAsync("Prompt", nameof(TranslateKeyOfViewModel.MaxVisitor), buttons: MessageBoxButtonEnum.YesNo, okButton: "WaitTry", cancelButton: "RegisterNow");
                                        if(registerResult == MessageBoxResult.Cancel)
                                        {
                                            OnOpenRegisterPage(null);
                                        }
                                    }
                                    break;
                            }
                            break;
                    }
                });
            }

            Logger.WriteLineInfo($"End LoginPageViewModel OnLogin ");
        }

        private void ShowLoginFialCount()
        {
            // Uses the failure count stored on the last-login profile. Nothing is shown when that
            // profile is missing or the count is zero.
            var accountProfileOfLastLogin = _localDataManager.AccountProfileConfig.AccountProfileItem.ProfileOfLastLogin;

            if (accountProfileOfLastLogin != null && accountProfileOfLastLogin.NumberOfLoginFailures > 0)
            {
                _platformManager.MainDispatcher.Invoke(() =>
                {
                    // Five failures means the account is locked. Otherwise the hint gives 5 minus
                    // the count, so 2 failures show 3 attempts left.
                    if (accountProfileOfLastLogin.NumberOfLoginFailures == 5)
                    {
                        _uiManager.ShowHintMessage(nameof(TranslateKeyOfViewModel.TheCurrentAccountIsLocked));
                    }
                    else
                    {
                        _uiManager.ShowHintMessage(string.Format(TranslateHelper.Translate(nameof(TranslateKeyOfViewModel.PasswordError)), (5 - accountProfileOfLastLogin.NumberOfLoginFailures)));
                    }
                });
            }
        }

        protected override void OnClosedRequest()
        {
            // Every handler the constructor attached is removed before the base close, so the
            // managers stop calling back into a closed page. A lock handler that was never
            // attached is removed as well.
            _miviVelClientManager.AccountRelogin -= OnAccountRelogin;
            _loginManager.Login -= OnLogin;
            _miviVelClientManager.LeafChanged -= OnLeafChanged;

            _clientConfigurationManager.AccountLockChanged -= OnCurrentAccountLocked;

            _registerAccountManager.RegisterSuccessful -= OnRegisterSuccessful;
            base.OnClosedRequest();
        }

        #endregion constructor

        #region private

        private async void TryLogin()
        {
            // Auto login needs both a selected saved account and the auto-login flag. When a
            // verification code is required, a code is requested without the sent hint, and the
            // code-entry page is opened before signing in.
            if (SelectedAccount != null && IsAutoLogin)
            {
                if(IsShowVerificationCode)
                {
                    await GetVerifyCode(IsAutoLogin);
                    await Task.Delay(10);
                    if(_isSendVerifyCode)
                    {
                        var viewModel = new AutomaticLoginVerificationViewModel(_phone);
                        viewModel.VerificationCodeChanged += OnVerificationCodeChanged;
                        await _uiManager.ShowPageAsync<IAutomaticLoginVerificationViewModel>(viewModel, false, true);
                    }

                    // A null code means none was delivered from the verification page, so the auto
                    // login stops silently. An empty code stops it with a prompt.
                    if (VerificationCode == null)
                        return;
                    if (VerificationCode == string.Empty)
                    {
                        _uiManager.ShowMessageBox(nameof(TranslateKeyOfViewModel.Prompt), nameof(TranslateKeyOfViewModel.TheVerificatyCodeCannotBeEmpty));
                        return;
                    }
                }

                // Asks for an offline login. The comment in LoginAsync explains when that actually
                // becomes offline.
                LoginAsync(true);
            }
        }

        private void OnVerificationCodeChanged(string obj)
        {
            // The verification page reports the code from outside the UI thread, so it is written
            // through the main dispatcher.
            _platformManager.MainDispatcher.Invoke(() =>
            {
                VerificationCode = obj;
            });
        }

        private void AutoLoginWithCommadArgs()
        {
            try
            {
                //kill previous running process
                var currentProcess = System.Diagnostics.Process.GetCurrentProcess();
                System.Diagnostics.Process[] processs = System.Diagnostics.Process.GetProcessesByName(currentProcess.ProcessName);
                foreach (var prevProcess in processs)
                {
                    if (prevProcess.Id != currentProcess.Id)
                    {
                        var prevStartTime = prevProcess.StartTime;
                        var currentStartTime = currentProcess.StartTime;
                        var millsecondsInterval = (prevStartTime - currentStartTime).TotalMilliseconds;
                        if (millsecondsInterval <= 0)
                        {
                            prevProcess.Kill();
                            break;
                        }
                    }
                }

                // Two arguments mean a file path followed by a URL-encoded link. Any other count
                // is read as flag and value pairs starting at index 1. A missing key or a bad
                // split throws and is caught below as a format error.
                var args = new Dictionary<string, string>();

                //文件路径检查
                if (_startArgs.Length == 2)
                {
                    //检查文件路径
                    var filePath = _startArgs[0];
                    //文件有效性
                    if (System.IO.File.Exists(filePath))
                    {
                        //解析url
                        var secondArg = System.Web.HttpUtility.UrlDecode(_startArgs[1], System.Text.Encoding.UTF8);
                        // Example: a decoded link ending in "?a=bob&b=1" gives url[1] "a=bob&b=1".
                        // The first pair goes into args, so the account name comes from key "a",
                        // and the second pair is added as well.
                        var url = secondArg.Split('?');

                        if (url.Length > 1)
                        {
                            if (url[1].Contains('&'))
                            {
                                var urlArgs = url[1].Split('&');
                                var parameter = urlArgs[0].Split('=');
                                args.Add(parameter[0], parameter[1]);
                                // If the first pair's key is not "a", this lookup throws and the
                                // catch sets CommandArgsFormatError.
                                AccountName = args["a"];
                                //如果是重新登录，需要重新输入账号和密码
                                Password = null;
                                if (urlArgs.Length > 0 && urlArgs[1] != null)
                                {
                                    var redundantParameter = urlArgs[1].Split('=');
                                    args.Add(redundantParameter[0], redundantParameter[1]);
                                }
                            }
                            else
                            {
                                var currentArg = url[1].Split('=');
                                args.Add(currentArg[0], currentArg[1]);
                                AccountName = args["a"];
                                //如果是重新登录，需要重新输入账号和密码
                                Password = null;
                            }
                        }
                    }
                    else
                    {
                        Status = LoginProccessStatus.CommandArgsFormatError;
                        Logger.WriteLineWarn("check url protocol error,invalid file path: " + filePath);
                    }
                }
                else
                {
                    //检查login参数
                    for (int i = 1; i < _startArgs.Length; i += 2)
                    {
                        // Example: {"x", "-u", "bob", "-p", "pw", "-testmode", "1"} reads i = 1, 3
                        // and 5, giving keys "-u", "-p" and "-testmode". Keys are lower-cased,
                        // values are kept as given, and an odd pair count runs past the array and
                        // is caught.
                        args.Add(_startArgs[i].ToLower(), _startArgs[i + 1]);
                    }

                    // This form is accepted only with -testmode set to 1, and anything else stops
                    // with a format error before any field is filled.
                    if (args["-testmode"] != "1")
                    {
                        Status = LoginProccessStatus.CommandArgsFormatError;
                        return;
                    }

                    AccountName = args["-u"];
                    Password = args["-p"];
                }

                // Auto login is cleared before remember is set, so the resulting state is remember
                // on and auto login off whatever was set before.
                IsAutoLogin = false;
                IsRemeberPassword = true;

                // When not connected, the fields stay filled and no attempt is made until the user
                // logs in.
                if (_miviVelClientManager.IsConnected)
                {
                    LoginAsync(isOffLine: false, isSingleLogin: true);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Start with commandArgs failed, the args is :{_startArgs}, exception is :{ex}");
                Status = LoginProccessStatus.CommandArgsFormatError;
            }
        }

        private void OnExecuteRemoveAccountProfile(object param)
        {
            // A non-profile argument removes nothing from the login manager, but the selection and
            // password are still cleared.
            var accountModel = param as AccountProfile;
            if (accountModel != null)
            {
                _loginManager.RemoveAccountProfile(accountModel.AccountId);
            }

            SelectedAccount = null;
            AccountCandidates.Remove(accountModel);
            Password = null;
        }

        private void LoadAccountProfileConfig()
        {
            // Without a profile item the list stays empty and nothing is selected, so TryLogin
            // later does nothing.
            var accountProfileItem = _localDataManager.AccountProfileConfig.AccountProfileItem;
            if (accountProfileItem == null)
            {
                return;
            }

            foreach (var item in accountProfileItem.Profiles.OrderByDescending(f => f.LoginTime))
            {
                // A profile with no recorded login time gets the current time on the in-memory
                // object.
                if (item.LoginTime == DateTime.MinValue)
                {
                    item.LoginTime = DateTime.Now;
                }

                // Profiles with an empty name are left out of the list but still count for the
                // last-login lookup below.
                if (!string.IsNullOrEmpty(item.AccountName))
                {
                    AccountCandidates.Add(item);
                }
            }

            var lastLoginAccount = accountProfileItem.ProfileOfLastLogin;
            if (lastLoginAccount != null)
            {
                // The last login is matched by AccountId among the listed profiles, so one
                // filtered out for an empty name leaves the selection empty.
                SelectedAccount = AccountCandidates.FirstOrDefault(x => x.AccountId == lastLoginAccount.AccountId);

                if (SelectedAccount != null)
                {
                    AccountName = SelectedAccount.AccountName;
                    // Remember is set before auto login, since turning auto login on forces
                    // remember on. The password is copied again here because the SelectedAccount
                    // setter copied it under the previous remember flag.
                    IsRemeberPassword = SelectedAccount.IsRememberPassword;
                    IsAutoLogin = SelectedAccount.AutoLogin;
                    if (IsRemeberPassword)
                    {
                        Password = SelectedAccount.AccountPassord;
                    }
                }
            }
        }

        private void OnExecuteLogin(object o)
        {
            // A locked account cannot start a login. Only a hint is shown and the status is left
            // unchanged.
            if (_clientConfigurationManager.IsAllInOneVersion || _platformManager.IsCarotidOem)
            {
                if (Locked)
                {
                    _uiManager.ShowHintMessage(nameof(TranslateKeyOfViewModel.ClientIsLocked));
                    return;
                }
            }

            if (_clientConfigurationManager.IsAllInOneVersion)
            {
                Logger.WriteUserOperationLog("Is Logining", AccountName);
                _clientConfigurationManager.IsFirstLogin = Password == "<default-password>";
            }

            // The checks run in order: name, password, privacy agreement, then verification code.
            // Only the first failing one is reported, and no login is attempted.
            if (string.IsNullOrWhiteSpace(AccountName))
            {
                Status = LoginProccessStatus.WrongAccount;
            }
            else if (string.IsNullOrWhiteSpace(Password))
            {
                Status = LoginProccessStatus.PasswordCannotBeEmpty;
            }
            else if (!IsAgreePrivacyPolicyChecked)
            {
                _uiManager.ShowHintMessage(nameof(TranslateKeyOfViewModel.HintOfAgreePrivacyPolicy));
            }
            else if(IsShowVerificationCode && string.IsNullOrEmpty(VerificationCode))
            {
                _uiManager.ShowMessageBox(nameof(TranslateKeyOfViewModel.Prompt), nameof(TranslateKeyOfViewModel.TheVerificatyCodeCannotBeEmpty));
                return;
            }
            else if (_miviVelClientManager.IsConnected)
            {
                LoginAsync(false);
            }
            else
            {
                // Without a connection, a saved profile with the same name, password and auto
                // login turned on allows an offline attempt. Any other case tries an online login.
                var accountProfileConfig = _localDataManager.AccountProfileConfig;
                AccountProfile syncAccount = null;
                if (accountProfileConfig != null && accountProfileConfig.AccountProfileItem != null)
                {
                    syncAccount = _localDataManager.AccountProfileConfig.AccountProfileItem.Profiles
                   .FirstOrDefault(x => x.AccountName == AccountName && x.AccountPassord == Password && x.AutoLogin);
                }

                if (syncAccount != null)
                {
                    LoginAsync(true);
                }
                else
                {
                    LoginAsync(false);
                }
            }
        }

        /// <summary>
        /// isSingleLogin 仅用于启动参数自动登录
        /// </summary>
        private async void LoginAsync(bool isOffLine = false, bool isSingleLogin = false)
        {
            // Everything below runs on a thread pool thread, so each status or busy change goes
            // through the main dispatcher. Errors from the login manager call become
            // ConnectionTmeout or Unknown.
            try
            {
                await Task.Run(() =>
                   {
                       _platformManager.MainDispatcher.Invoke(() =>
                       {
                           IsBusy = true;
                       });

                       var lastInfo = _localDataManager.ProfileOfLastLogin;
                       int processId = 0;
                       // Duplicate and lock checks run only for the APP login source and only when
                       // a last-login profile exists. Other sources send process id 0.
                       if (_platformManager.LoginSource == LoginSource.APP)
                       {
                           var currentProcess = System.Diagnostics.Process.GetCurrentProcess();
                           processId = currentProcess.Id;

                           if (lastInfo != null)
                           {
                               System.Diagnostics.Process[] processs = System.Diagnostics.Process.GetProcessesByName(currentProcess.ProcessName);
                               List<AccountProfile> profiles1 = _localDataManager.AccountProfileConfig.AccountProfileItem.Profiles;

                               var isDuplicateLogin = false;
                               var isLocked = false;
                               var lockTime = 0;
                               foreach (var item in profiles1)
                               {
                                   // A login is a duplicate when a saved profile with this name
                                   // records the id of a process that is still running under this
                                   // program's name.
                                   if (processs.FirstOrDefault(x => x.Id == item.ProcessId) != null && item.AccountName == AccountName)
                                   {
                                       Logger.WriteLineInfo($"Login CanNotDuplicateLogin Lastinfo:AccountName:{AccountName} ,ProcessId:{item.ProcessId}");
                                       isDuplicateLogin = true;
                                       break;
                                   }
                                   else if (item.AccountName == AccountName && item.NumberOfLoginFailures >= 5)
                                   {
                                       if (item.LoginTime.AddMinutes(30) > DateTime.Now)
                                       {
                                           lockTime = (int)item.LoginTime.AddMinutes(30).Subtract(DateTime.Now).TotalMinutes;
                                           Logger.WriteLineInfo($"Login CanNotDuplicateLogin Lastinfo:AccountName:{AccountName} ,lock to{item.LoginTime.AddMinutes(30)}");
                                           isLocked = true;
                                           break;
                                       }
                                       else
                                       {
                                           item.NumberOfLoginFailures = 0;
                                           _localDataManager.Store(_localDataManager.AccountProfileConfig);
                                       }
                                   }
                               }

                               if (isDuplicateLogin)
                               {
                                   _platformManager.MainDispatcher.Invoke(() =>
                                   {
                                       Status = LoginProccessStatus.CanNotDuplicateLogin;
                                   });
                                   // Returning here ends only the Task.Run lambda. The finally
                                   // block below still clears IsBusy and detaches the registration
                                   // handler.
                                   return;
                               }
                               else if (isLocked)
                               {
                                   _platformManager.MainDispatcher.Invoke(() =>
                                   {
                                       IsBusy = false;
                                       _uiManager.ShowHintMessage(string.Format(TranslateHelper.Translate(nameof(TranslateKeyOfViewModel.CountdownOfCurrentAccountLocked)), lockTime));
                                   });

                                   return;
                               }
                           }
                       }

                       _platformManager.MainDispatcher.Invoke(() =>
                       {
                           Status = LoginProccessStatus.Logining;
                       });
                       // Auto login in the all-in-one version waits five seconds before calling
                       // the login manager. This blocks the pool thread, not the UI.
                       if (IsAutoLogin && AppManager.Instance.GetManager<IClientConfigurationManager>().IsAllInOneVersion)
                       {
                           System.Threading.Thread.Sleep(5000);
                       }
                       var tokenId = string.Empty;
                       // The configured token is passed only for a startup-argument login. Other
                       // logins send an empty token.
                       if(isSingleLogin)
                       {
                            tokenId = _clientConfigurationManager.TokenId;
                       }

                       // TryLogin asks for offline even while connected; the sign-in is offline only
                       // while there is no connection, as an offline one opens no server session.
                       _loginManager.AccountLogin(processId, AccountName, Password, _platformManager.LoginSource,
                           IsRemeberPassword, IsAutoLogin, isOffine: isOffLine && !_miviVelClientManager.IsConnected, tokenId: tokenId, authType: IsShowVerificationCode, verifyCode: VerificationCode);
                   });
            }
            catch (ConnectionTimeoutException cte)
            {
                Logger.WriteLineError(string.Format("Login failed :{0}", cte));
                _platformManager.MainDispatcher.Invoke(() =>
                {
                    Status = LoginProccessStatus.ConnectionTmeout;
                });
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(string.Format("Login failed :{0}", ex));
                _platformManager.MainDispatcher.Invoke(() =>
                {
                    Status = LoginProccessStatus.Unknown;
                });
            }
            finally
            {
                // Detached after every attempt, so a later registration no longer triggers an
                // automatic login from this page.
                _registerAccountManager.RegisterSuccessful -= OnRegisterSuccessful;

                _platformManager.MainDispatcher.Invoke(() =>
                {
                    IsBusy = false;
                });
            }
        }

        private void OnOpenRegisterPage(object o)
        {
            var page = new RegisterAccountPageViewModel();
            // The agreement box ticked on the registration page is copied here, so
            // OnExecuteLogin's agreement check passes when OnRegisterSuccessful logs in.
            page.IsAgreePrivacyPolicyChanged += (object sender, bool e) =>
            {
                IsAgreePrivacyPolicyChecked = e;
            };
            // Not awaited, so the command returns while the registration page is still open.
            _uiManager.ShowPageAsync<IRegisterAccountViewModel>(page, false, true);
        }

        private void OnPasswordVisible(object o)
        {
            IsPasswordVisible = !IsPasswordVisible;
        }

        private async void FixNetworkSetting(object o)
        {
            await _uiManager.ShowPageAsync<IFixNetworkPageViewModel>(new FixNetworkPageViewModel(), false, true);
        }

        private void OnRegisterSuccessful(object sender, CurrentRegisterAccount currentRegisterAccount)
        {
            if (currentRegisterAccount != null)
            {
                // Fills the form with the new account and runs LoginCommand, which wraps
                // OnExecuteLogin and so goes through the same checks as a manual click.
                AccountName = currentRegisterAccount.AccountName;
                Password = currentRegisterAccount.Password;
                LoginCommand.Execute(null);
            }
        }

        private async void OnViewUsageProtocol(object obj)
        {
            if (_userDocumentPageViewModel == null)
            {
                _userDocumentPageViewModel = new UserDocumentPageViewModel()
                {
                    IsVisible = false
                };
            }
            // The type is set before the visibility check, so an already open page switches to the
            // usage protocol instead of opening again.
            _userDocumentPageViewModel.DocumentType = miviVel.Common.Client.Common.Enums.UserDocumentTypeEnum.UsageProtocol;

            if (!_userDocumentPageViewModel.IsVisible)
            {
                await _uiManager.ShowPageAsync<IUserDocumentPageViewModel>(_userDocumentPageViewModel, false, true);
            }
        }

        private async void OnViewPrivacyPolicy(object obj)
        {
            if (_userDocumentPageViewModel == null)
            {
                _userDocumentPageViewModel = new UserDocumentPageViewModel()
                {
                    IsVisible = false
                };
            }
            // Same shared page as the usage protocol. Only the document type differs, and an open
            // page is switched to the privacy policy.
            _userDocumentPageViewModel.DocumentType = miviVel.Common.Client.Common.Enums.UserDocumentTypeEnum.PrivacyPolicy;

            if (!_userDocumentPageViewModel.IsVisible)
            {
                await _uiManager.ShowPageAsync<IUserDocumentPageViewModel>(_userDocumentPageViewModel, false, true);
            }
        }

        #endregion private
    }
}

/*
 * Holds the process-wide registry of manager services, keyed by the interface type each was
 * registered under, and reads launch settings from the command-line arguments. Initialize must run
 * first, on a thread where Application.Current is available. It stores the arguments, registers
 * the log engine, captures the main dispatcher and parses positional arguments into fields. It
 * then registers the common managers in a fixed order. Other code reaches services through
 * Instance and GetManager, and shutdown goes through DisposeAllManagers, which also disposes the
 * log engine.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Alsaren.IUS.Common;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using miviVel.Video.Management.Views;

namespace miviVel.Video.Management.Managers
{
    internal class AppManager
    {
        /// <summary>
        /// Static and set only after the first registration completes, so later Initialize calls do
        /// not create the managers again.
        /// </summary>
        private static bool _initialized;
        private static AppManager _instance;
        private static string _serverUrl = string.Empty;
        /// <summary>
        /// Maps the interface type given as T at registration to its instance, so each interface
        /// type holds one instance.
        /// </summary>
        private readonly Dictionary<Type, IBaseManager> _managers = new Dictionary<Type, IBaseManager>();
        private DefaultLogEngine _logEngine;
        /// <summary>
        /// 用户权限
        /// </summary>
        private string _userRoleType;
        /// <summary>
        /// 是否上传专长病例
        /// </summary>
        private bool _isUploadWonderful;
        /// <summary>
        /// 是否海外专长病例
        /// </summary>
        private bool _isOverseasWonderfulCase;
        /// <summary>
        /// true-常规病例，false-待定活跃病例
        /// </summary>
        private bool _regularOnly = false;

        public string AccountName { get; set; }

        public string _id;
        public string _title;
        public string _posterToken;
        public List<string> _imageTokens;
        public string _videoToken;
        public string _description;
        public string _age;
        public string _sex;
        public string _bodyPart;
        public string _conclusion;
        public string _category;

        public bool RegularOnly { get { return _regularOnly; } }

        public static AppManager Instance
        {
            // Created on first access; there is no locking around the creation.
            get { return _instance ?? (_instance = new AppManager()); }
        }

        public Dispatcher MainDispatcher { get; private set; }

        public string[] Args { get; set; }

   
        public bool IsUploadWonderful
        {
            get
            {
                return _isUploadWonderful;
            }
        }

        /// <summary>
        /// 是否海外专长病例 
        /// </summary>
        public bool IsOverseasWonderfulCase
        {
            get
            {
                return _isOverseasWonderfulCase;
            }
        }

        private string _accountId = null;/// <summary> 接口传值用户Id  </summary>
        public string AccountId
        {
            get
            {
                return _accountId;
            }

        }

        /// <summary>
        /// Every exception is caught and logged. That includes a FormatException from
        /// Convert.ToBoolean when a launch flag is not "true" or "false" (case-insensitive). In
        /// that case RegisterCommonManagers is never reached, so on a first call no managers get
        /// registered and GetManager throws for each service.
        /// </summary>
        public void Initialize(string[] args)
        {
            try
            {
                Logger.WriteLineInfo("Initialize start Date.Now:" + DateTime.Now.ToString("yyyyMMdd HHmmss fff"));
                Args = args;
                _logEngine = new DefaultLogEngine();
                Logger.RegisterEngine(_logEngine);
                MainDispatcher = System.Windows.Application.Current.Dispatcher;
                CommonParameters.DataFolder = System.AppDomain.CurrentDomain.BaseDirectory;

                // With at least two arguments, the first is the server URL and the second the UI
                // language. With fewer, _serverUrl stays empty and ServerUrl falls back to the
                // config file.
                if (Args != null && Args.Length > 1)
                {
                    _serverUrl = Args[0];
                    TranslateHelper.CurrentLanguage = Args[1];
                }

                // From here only odd positions are read: 7 to 15 with at least 16 arguments, and
                // 17 to 37 with at least 38. The even positions between them are never used.
                if (args.Length >= 16)
                {
                    _userRoleType = Args[7];
                    _isUploadWonderful = Convert.ToBoolean(Args[9]);
                    _isOverseasWonderfulCase = Convert.ToBoolean(Args[11]);
                    _regularOnly = Convert.ToBoolean(Args[13]);
                    _accountId = Args[15];
                    if (args.Length >= 38)
                    {
                        _id = Args[17];
                        _title = Args[19];
                        _posterToken = Args[21];
                        // Image tokens arrive as one bracketed, comma-separated argument, and line
                        // breaks are removed. For example "[a,b]" becomes "a,b" and then the list
                        // a, b. Spaces are kept, so "[a, b]" gives "a" and " b". An empty argument
                        // leaves _imageTokens null.
                        if (Args[23] != null && Args[23].Length > 0)
                        {
                            var tmp1 = Args[23]?.Replace("[", "").Replace("]", "");
                            if (tmp1 != null && tmp1.Length > 0)
                            {
                                var tmp2 = tmp1?.Replace("\r\n", "");
                                var tmp3 = tmp2?.Split(',');
                                _imageTokens = tmp3?.ToList();
                            }
                        }

                        _videoToken = Args[25];
                        _description = Args[27];
                        _category = Args[29];
                        _age = Args[31];
                        _sex = Args[33];
                        _bodyPart = Args[35];
                        _conclusion = Args[37];

                    }
                }

                // Registration comes after argument parsing because the client manager is built
                // from the parsed server URL and role.
                RegisterCommonManagers(_serverUrl, _userRoleType);
                CheckClientVersion();
                Logger.WriteLineInfo("Initialize end Date.Now:" + DateTime.Now.ToString("yyyyMMdd HHmmss fff"));
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Initialize Error:{e}");
            }
        }

        private void RegistPageCreators()
        {
            var uiManager = AppManager.Instance.GetManager<IUIManager>();
            uiManager.RegisterMessageBoxCreator(CreateMessageBoxWindow);
            uiManager.RegisterHintMessageIndicatorCreator(() => new HintMessageIndicator());
            uiManager.RegisterPageCreator<ViewModels.ILoginPageViewModel>(() => new LoginWindow());
        }

        private IMessageBox CreateMessageBoxWindow(string title, string message, MessageBoxButtonEnum messageBoxButtonEnum, IPage owner,
            string negativeText, string positiveText)
        {
            return new MessageBoxWindow(title, message, messageBoxButtonEnum, owner, negativeText, positiveText);
        }

        /// <summary>
        /// Order matters: RegistPageCreators looks up IUIManager through GetManager, so it must
        /// follow the UIManager registration or GetManager throws.
        /// </summary>
        private void RegisterCommonManagers(string serverUrl = null, string userRoleType = null)
        {
            if (_initialized)
            {
                Logger.WriteLineInfo("Has been Initialized");
                return;
            }
            RegisterManager<ILoginManager>(new LoginManager());
            RegisterManager<IUIManager>(new UIManager());
            RegistPageCreators();
            // The client manager receives the raw argument URL, which is still empty when fewer
            // than two arguments were given. The configured fallback is applied only by ServerUrl.
            RegisterManager<IvCloudClientManager>(new miviVelClientManager(serverUrl, userRoleType));
            RegisterManager<IVideoInfoManager>(new VideoInfoManager());
            _initialized = true;
        }

        private void CheckClientVersion()
        {
            var isConnected = GetManager<IvCloudClientManager>().IsConnected;
        }

        /// <summary>
        /// A non-blank argument value wins. Otherwise the ReleaseMivivelServer app setting is
        /// returned, which is null if the key is absent.
        /// </summary>
        public static string ServerUrl
        {
            get
            {
                // 传参优先原则，1-参数url，2-配置文件
                if (!string.IsNullOrWhiteSpace(_serverUrl))
                {
                    return _serverUrl;
                }

                return System.Configuration.ConfigurationManager.AppSettings["ReleaseMivivelServer"];
            }
        }

        /// <summary>
        /// The registered communication manager.
        /// </summary>
        public ICommunicationManager CommunicationManager => GetManager<ICommunicationManager>();

        public static string BaseFolder
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        public void Clear()
        {
            _managers.Clear();
        }

        /// <summary>
        /// Keyed by typeof(T), not the runtime type, so one object can sit under several
        /// interfaces. A second registration under the same interface throws
        /// DuplicateNameException.
        /// </summary>
        public void RegisterManager<T>(T instance) where T : IBaseManager
        {
            var type = typeof(T);
            if (_managers.ContainsKey(type))
            {
                throw new DuplicateNameException(string.Format("Type {0} already exists.", type));
            }

            _managers[type] = instance;
        }

        /// <summary>
        /// Disposes the instance before removing it; a type that was never registered throws.
        /// </summary>
        private void UnRegisterManager<T>() where T : IBaseManager
        {
            var type = typeof(T);
            if (!_managers.ContainsKey(type))
            {
                throw new DuplicateNameException(string.Format("Type {0} does not exists.", type));
            }

            _managers[type].Dispose();
            _managers.Remove(type);
        }

        /// <summary>
        /// LINQ Reverse walks a snapshot of the entries backwards through the dictionary's
        /// enumeration order. A failing Dispose is logged and the loop continues. The log engine is
        /// disposed last, so the per-manager log lines can still be written.
        /// </summary>
        public void DisposeAllManagers()
        {
            foreach (var manager in _managers.Reverse())
            {
                try
                {
                    Logger.WriteLineInfo("Disposing - " + manager.Key?.Name);
                    manager.Value.Dispose();
                    Logger.WriteLineInfo("Disposed - " + manager.Key?.Name);
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError($"Dispose Manager {manager.Key} failed, ex: {ex}");
                }
            }
            _logEngine?.Dispose();
        }

        /// <summary>
        /// The cast cannot fail for entries added by RegisterManager, since each is stored under
        /// its own typeof(T). A missing type throws NullReferenceException rather than returning
        /// null.
        /// </summary>
        public T GetManager<T>() where T : IBaseManager
        {
            var type = typeof(T);
            if (_managers.ContainsKey(type))
            {
                return (T)_managers[type];
            }

            throw new NullReferenceException($"Can not find instance for type{type}");
        }
    }
}

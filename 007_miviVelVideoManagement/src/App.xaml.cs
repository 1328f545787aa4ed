/*
 * Runs the WPF application's startup and shutdown. Startup stops a second copy of this executable
 * and brings the existing copy's window forward. It then initializes AppManager with the
 * command-line arguments, hooks the unhandled-exception handlers, merges the theme dictionaries
 * and loads the embedded language JSON into TranslateHelper. A background loop shuts the app down
 * once no process named miviVel.Windows is running. On exit, every manager is disposed before the
 * process kills itself.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using miviVel.Video.Management.Managers;
using miviVel.Video.Management.Views;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;

namespace miviVel.Video.Management
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Created signaled, so the polling loop's WaitOne(1000) returns true without waiting while
        /// it stays set. After Reset, WaitOne waits the full 1000 ms, returns false, and the loop
        /// ends.
        /// </summary>
        private readonly ManualResetEvent _waitEvent = new(true);

        /// <summary>
        /// Win32 call used to bring the already running instance's main window to the front.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern void SwitchToThisWindow(IntPtr hWnd, bool fAltTab);

        /// <summary>
        /// 检查视频管理程序是否重复启动
        /// </summary>
        /// <returns>true 继续执行客户端；false 不能启动客户端</returns>
        private bool SingleAppCheck()
        {
            // The list includes the current process too, so a length above 1 means another copy
            // with the same assembly name is running.
            var vmApps = Process.GetProcessesByName(Assembly.GetExecutingAssembly().GetName().Name);
            if (vmApps.Length > 1)
            {
                //已存在客户端启动程序
#pragma warning disable CS4014
                Task.Run(() =>
                {
                    //将已存在的窗口激活
                    SwitchToThisWindow(vmApps[0].MainWindowHandle, true);
                });
#pragma warning restore CS4014
                // Gives the background activation call a second to run before Kill ends every
                // thread of this process.
                Thread.Sleep(1000);
                //关闭当前启动的进程
                Process.GetCurrentProcess().Kill();
                //退出重复启动的程序
                Current.Shutdown();
                return false;
            }
            return true;
        }

        /// <summary>
        /// 当进程启动时。
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            // Returning before base.OnStartup means no StartupUri window is opened for a duplicate
            // launch.
            if (!SingleAppCheck())
                return;
            //初始化用户登录客户端必要数据
            AppManager.Instance.Initialize(e.Args);
            //调用各抽象类初始化方法
            InitializeCommon();
            //初始化语言数据
            InitializeLanguage();

            //启动一个线程循环（1秒执行一次）。每次循环检查上传客户端是否启动，如果没启动则关闭程序。
#pragma warning disable CS4014
            Task.Run(() =>
            {
                // The loop runs only while _waitEvent is signaled; Reset below is the only way
                // out.
                while (_waitEvent.WaitOne(1000))
                {
                    try
                    {
                        //检测上传客服端是否关闭
                        var sessions = Process.GetProcessesByName("miviVel.Windows");
                        // Zero processes named miviVel.Windows means the companion client has
                        // exited, and this app follows it.
                        if (sessions.Length == 0)
                        {
                            // Resetting first means the loop ends after its next wait, so Shutdown
                            // is dispatched once rather than on every pass.
                            _waitEvent.Reset();
                            // The loop runs on a thread-pool thread, and Shutdown must run on the
                            // UI dispatcher, so it is marshalled with Invoke.
                            Dispatcher.Invoke(new Action(Shutdown));
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed process query is only logged, and polling continues on the next
                        // pass.
                        Logger.WriteLineError("CheckSessions error:" + ex.Message);
                    }
                }
            });
#pragma warning restore CS4014

            // The URI is set before base.OnStartup so this window opens instead of the one
            // declared in App.xaml.
            if (AppManager.Instance.IsUploadWonderful)
                StartupUri = new Uri("pack://application:,,,/Views/UploadWonderfulCaseWindow.xaml");
            //调用父级初始化方法
            base.OnStartup(e);

            Logger.WriteLineInfo("App OnStartup Date.Now:" + DateTime.Now.ToString("yyyyMMdd HHmmss fff"));
        }

        /// <summary>
        /// 当播放器进程退出时。
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            // Managers are disposed first because Kill ends the process, and nothing after it can
            // be relied on to run.
            DisposeAppResource();
            //当用户登出时顺带杀死进程，避免连续登陆时出现Session冲突
            Process.GetCurrentProcess().Kill();
            //调用父级方法
            base.OnExit(e);
        }

        #region private methods

        /// <summary>
        /// 忽略 CLIPBRD_E_CANT_OPEN (0x800401D0) 的COM异常
        /// </summary>
        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Only a COMException with this exact HRESULT is marked handled; every other exception
            // stays unhandled and goes on to the other handlers.
            if (e.Exception is COMException { ErrorCode: unchecked((int)0x800401D0) })
                e.Handled = true;
        }
        
        /// <summary>
        /// 销毁程序资源
        /// </summary>
        private void DisposeAppResource()
        {
            try
            {
                // A failure while disposing is logged and swallowed, so the shutdown paths that
                // call this still reach Shutdown or Kill.
                AppManager.Instance.DisposeAllManagers();
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"DisposeAppResource ex {ex}");
            }
        }


        private void ShowSplashWindow()
        {
            
        }

        #endregion

        #region protected methods

        /// <summary>
        /// Loads the common themes and resources used for registered window classes.
        /// </summary>
        private void LoadThemesResources()
        {
            var commonResource = "Common";
            var serverConfigUrl = ConfigurationManager.AppSettings["VelrilorService"];
            // Equals is called on the config value, so a missing VelrilorService key throws here.
            if (serverConfigUrl.Equals(AppManager.ServerUrl))
            {
                //上传工作站 引用了不一样的主题，导致重字符映射异常
                commonResource = "CommonVelrilor";
            }

            // Dictionaries are merged in this order. WPF resolves a duplicate key to the
            // dictionary merged last, so the common dictionary comes first and later themes can
            // override it.
            string[] themes =
            {
                commonResource,
                "Window",
                "Text",
                "Button",
                "ImageButton",
                "SearchTextBox",
                "ComboBox",
                "MultiSelectComboBox",
                "CheckBox",
                "ListBox",
                "ListView",
                "DataGrid",
                "Expander",
                "TabControl",
                "Menu",
                "ScrollBar",
                "ContextMenu",
                "RadioButton",
                "Login",
                "MainWindow"
            };
            //The resources need their namespace included
            var assemblyName = Assembly.GetCallingAssembly().FullName.Split(',').First();

            foreach (var theme in themes)
            {
                // For a theme such as Button, this builds the relative pack URI
                // /AssemblyName;component/Resources/Themes/Button.xaml. AssemblyName is the text
                // of FullName before its first comma.
                var resourceDictionary = new ResourceDictionary
                {
                    Source = new Uri($"/{assemblyName};component/Resources/Themes/{theme}.xaml",
                        UriKind.Relative)
                };
                Resources.MergedDictionaries.Add(resourceDictionary);
            }
        }

        /// <summary>
        /// The UI-thread exception is logged, shown to the user and marked handled, and then the
        /// app is disposed and shut down rather than left running.
        /// </summary>
        private void OnCurrentDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Logger.WriteLineError($"DispatcherUnhandledException happened, detail is :{e.Exception}");
            MessageBox.Show($"DispatcherUnhandledException happened, detail is :{e.Exception}", "Error");
            e.Handled = true;
            DisposeAppResource();
            Shutdown();
        }

        /// <summary>
        /// A domain-level exception cannot be marked handled, so this handler only logs it, shows
        /// it, disposes resources and requests shutdown.
        /// </summary>
        private void OnDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Logger.WriteLineError($"DomainUnhandledException happened, detail is :{e.ExceptionObject}");
            MessageBox.Show($"DomainUnhandledException happened, detail is :{e.ExceptionObject}", "Error");
            DisposeAppResource();
            Shutdown();
        }

        private void InitializeCommon()
        {
            Logger.WriteLineInfo("miviVel.Windows App starting......");
            Logger.WriteLineInfo(
                string.Format("miviVel.Windows App Version:{0}", Assembly.GetExecutingAssembly().GetName().Version));

            // Both handlers are attached before the themes are loaded, so they are in place for
            // the rest of startup.
            AppDomain.CurrentDomain.UnhandledException += OnDomainUnhandledException;
            Current.DispatcherUnhandledException += OnCurrentDispatcherUnhandledException;
            LoadThemesResources();
        }

        /// <summary>
        /// 获取根目录路径字符串
        /// </summary>
        private string GetDataFolderPath()
        {
            // Returns only the drive root of the base directory; a base of C:\Apps\Vm\ yields C:\.
            var rootPath = Path.GetPathRoot(AppDomain.CurrentDomain.BaseDirectory);
            return rootPath;
        }

        /// <summary>
        /// Initialize language resources used for localization.
        /// </summary>
        private void InitializeLanguage()
        {
            var assemblyName = GetType().Assembly.GetName().Name;
            var languages = TranslateHelper.SupportedLanguages;
            foreach (var language in languages)
            {
                // A language named English maps to <assembly>.Resources.Languages.English.json. A
                // language with no embedded resource of that name gets a null stream and is
                // skipped.
                var resourceName = assemblyName + ".Resources.Languages." + language + ".json";
                using var stream = GetType().Assembly.GetManifestResourceStream(resourceName);
                if (stream == null)
                    continue;
                var reader = new StreamReader(stream);
                // The whole JSON text is passed to TranslateHelper unparsed.
                var languageData = reader.ReadToEnd();
                TranslateHelper.AddLanguageResource(language, languageData);
            }
        }

        #endregion
    }
}

/*
 * Starts the designer by splitting a single semicolon-separated startup argument into a host
 * process id, a UI language, a template type and a base folder. It then sets up logging, crash
 * handlers, translations and the theme dictionaries for that type. Next it hands the template
 * storage to AppManager and registers a window factory for each page view model. When a process id
 * is given, a background task polls for the host process by name and shuts the app down once that
 * process is gone. Without arguments it uses the non-vStation setup, and the storage keeps no
 * user-defined folder. Both unhandled-exception paths show a message, log it, dispose the managers
 * and shut down.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using ReportTemplateDesigner.Interfaces;
using ReportTemplateDesigner.Managers;
using ReportTemplateDesigner.ViewModel;
using ReportTemplateDesigner.Views;
using Alsaren.IUS.Common;
using Alsaren.IUS.Common.Client.Enums;
using Alsaren.IUS.Common.Client.Interfaces;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;

namespace ReportTemplateDesigner
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App
    {
        /// <summary>
        /// Starts set, so the watcher loop in IsShutDownWindows keeps polling; it is reset once the
        /// watched process is gone, which ends that loop.
        /// </summary>
        private readonly ManualResetEvent _waitEvent = new ManualResetEvent(true);

        /// <summary>
        /// Set to true only on the argument path in OnStartup; without arguments it stays false.
        /// </summary>
        public static bool NeedShowOnSecondaryScreen { get; set; }

        /// <summary>
        /// True only when a fifth field equals "cartsystemversion" in any letter case.
        /// </summary>
        public static bool IsCartSystemVersion { get; set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            var reportTemplateStorage = new ReportTemplateStorage();
            // The whole command line arrives as e.Args[0]. For example, "42;English;vStation;root"
            // splits into id "42", language "English", type "vStation" and base folder "root".
            // With fewer than four fields nothing in this block runs, and neither does
            // InitializeCommon.
            if (e.Args.Length != 0)
            {
                string[] args = e.Args[0].Split(';');
                if (args.Length >= 4)
                {
                    string processId = args[0];
                    string reportTemplateType = args[2];
                    // Called before any folder work, so logging and the exception handlers are
                    // already in place; the type also chooses the theme color dictionary.
                    InitializeCommon(reportTemplateType);

                    // The id is only tested for being empty. A blank first field skips the folder
                    // setup and the host watcher, but the language and flags below are still
                    // applied.
                    if (!string.IsNullOrEmpty(processId))
                    {
                        string path = string.Empty;
                        if (reportTemplateType == "vStation")
                        {
                            // With base folder "root" this gives "root\vStationReportTemplates",
                            // and the second folder passed is "root\ReportTemplates".
                            path = Path.Combine(args[3], "vStationReportTemplates");
                            reportTemplateStorage.SetUserDefinedFolder(path, Path.Combine(args[3], "ReportTemplates"));
                            // Any type other than "vStation" is treated as the cloud host, so an
                            // unknown type watches the "miviVel.Windows" process and uses the
                            // default template folder.
                            IsShutDownWindows("vStation");
                        }
                        else
                        {
                            // Every other type uses the same layout: "root\DefaultReportTemplate"
                            // plus "root\ReportTemplates".
                            path = Path.Combine(args[3], "DefaultReportTemplate");
                            reportTemplateStorage.SetUserDefinedFolder(path, Path.Combine(args[3], "ReportTemplates"));
                            // The watcher is given a process name, not the id from the first
                            // field.
                            IsShutDownWindows("miviVel.Windows");
                        }
                    }

                    TranslateHelper.CurrentLanguage = args[1];
                    NeedShowOnSecondaryScreen = true;
                    // The flag needs exactly five fields, so a line with a sixth field leaves it
                    // false.
                    if (args.Length == 5 && args[4].ToLower().Equals("cartsystemversion"))
                    {
                        IsCartSystemVersion = true;
                    }
                }
            }
            else
            {
                // With no arguments, the non-vStation themes load, no host is watched and the
                // language is left as TranslateHelper already has it.
                InitializeCommon("miviVel.Windows");
            }

            AppManager.Instance.Initialize(reportTemplateStorage);
            RegistPageCreators();
            // Only the exact, case-sensitive value "Chinese" selects zh-CN and anything else gets
            // en-US; only the startup thread's UI culture is changed.
            if (TranslateHelper.CurrentLanguage == "Chinese")
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("zh-CN");
            }
            else
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
            }
        }

        /// <summary>
        /// Polls on a pool thread for any process with the given name. When none is found, it
        /// resets the event and calls Shutdown through the Dispatcher, because Application.Shutdown
        /// must run on the UI thread.
        /// </summary>
        private void IsShutDownWindows(string cloundWindows)
        {
            Task.Run(() =>
            {
                // Loops while the event is set. After Reset, the next WaitOne times out after one
                // second and returns false, so Shutdown is requested only once.
                while (_waitEvent.WaitOne(1000))
                {
                    try
                    {
                        // The name is matched without ".exe". Any exception from the lookup or
                        // from the Invoke is logged, and polling continues.
                        if (Process.GetProcessesByName(cloundWindows).Length == 0)
                        {
                            _waitEvent.Reset();
                            this.Dispatcher.Invoke(() =>
                            {
                                Shutdown();
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLineError("CheckSessions error:" + ex.Message);
                    }
                }
            });
        }

        private void InitializeCommon(string reportTemplateType)
        {
            CommonParameters.DataFolder = AppDomain.CurrentDomain.BaseDirectory;
            Logger.RegisterEngine(new DefaultLogEngine());
            Logger.WriteLineInfo("Report Template Designer App starting......");
            Logger.WriteLineInfo(string.Format("Report Template Designe App Version:{0}", Assembly.GetExecutingAssembly().GetName().Version));
            // Both handlers show a message box through the IUiManager taken from AppManager, log
            // the error, dispose the managers and shut down.
            AppDomain.CurrentDomain.UnhandledException += OnDomainUnhandledException;
            Current.DispatcherUnhandledException += OnCurrentDispatcherUnhandledException;

            InitializeLanguage();
            LoadThemesResources(reportTemplateType);
        }

        private void InitializeLanguage()
        {
            // For an assembly named "Designer" and the language "Chinese", the resource sought is
            // "Designer.Languages.Chinese.json"; languages without such a resource are skipped
            // silently.
            string assemblyName = GetType().Assembly.GetName().Name;
            foreach (string item in TranslateHelper.SupportedLanguages)
            {
                string resourceName = assemblyName + ".Languages." + item + String.Format(CultureInfo.InvariantCulture, ".json");
                using (Stream stream = GetType().Assembly.GetManifestResourceStream(resourceName))
                {
                    if (stream != null)
                    {
                        string json = new StreamReader(stream).ReadToEnd();
                        TranslateHelper.AddLanguageResource(item, json);
                    }
                }
            }
        }

        /// <summary>
        /// Raised for exceptions on any thread. This event has no Handled flag, so the process can
        /// still end after the handler returns.
        /// </summary>
        private void OnDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            AppManager.Instance.GetManager<IUiManager>().ShowMessageBox("Error", string.Format("DomainUnhandledException happened, detail is :{0}", e.ExceptionObject));
            Logger.WriteLineError(string.Format("DomainUnhandledException happened, detail is :{0}", e.ExceptionObject));
            DisposeAppResource();
            Shutdown();
        }

        private void OnCurrentDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            AppManager.Instance.GetManager<IUiManager>().ShowMessageBox("Error", string.Format("DispatcherUnhandledException happened, detail is :{0}", e.Exception));
            Logger.WriteLineError(string.Format("DispatcherUnhandledException happened, detail is :{0}", e.Exception));
            // Marking the exception handled stops WPF from rethrowing it; the app then closes
            // itself through Shutdown after the managers are disposed.
            e.Handled = true;
            DisposeAppResource();
            Shutdown();
        }

        private void DisposeAppResource()
        {
            // A failure while disposing is only logged, so the caller still reaches Shutdown.
            try
            {
                AppManager.Instance.DisposeAllManagers();
            }
            catch (Exception e)
            {
                Logger.WriteLineError(string.Format("DisposeAppResource ex {0}", e));
            }
        }

        private void LoadThemesResources(string reportTemplateType)
        {
            // The two lists differ only in their last, color dictionary: "StationColors" for
            // vStation and "FlyInsonoColors" for any other type. Order matters, because for
            // duplicate keys WPF uses the dictionary merged last.
            string[] themeResources = new string[0];
            if (reportTemplateType == "vStation")
            {
                themeResources = new string[]
                {
                    "Common",
                    "Window",
                    "TextBox",
                    "Button",
                    "ToggleButton",
                    "ImageButton",
                    "MenuItem",
                    "ListBox",
                    "ComboBox",
                    "CheckBox",
                    "ColorPickerControl",
                    "Ribbon",
                    "RibbonBar",
                    "RibbonButton",
                    "RibbonComboBox",
                    "GroupBox",
                    "Image",
                    "Line",
                    "BorderSetting",
                    "RadioButton",
                    "TablePicker",
                    "Element",
                    "DataTemplate",
                    "StationColors"
            };
            }
            else
            {
                themeResources = new string[]
                {
                    "Common",
                    "Window",
                    "TextBox",
                    "Button",
                    "ToggleButton",
                    "ImageButton",
                    "MenuItem",
                    "ListBox",
                    "ComboBox",
                    "CheckBox",
                    "ColorPickerControl",
                    "Ribbon",
                    "RibbonBar",
                    "RibbonButton",
                    "RibbonComboBox",
                    "GroupBox",
                    "Image",
                    "Line",
                    "BorderSetting",
                    "RadioButton",
                    "TablePicker",
                    "Element",
                    "DataTemplate",
                    "FlyInsonoColors"
            }; 
            }
            // Takes the simple name before the first comma, so "Designer, Version=…" yields
            // "Designer". That name builds pack URIs such as
            // "/Designer;component/Resources/Themes/Common.xaml".
            string projectName = Assembly.GetCallingAssembly().FullName.Split(',').First();
            foreach (string resource in themeResources)
            {
                ResourceDictionary r = new ResourceDictionary { Source = new Uri(@"/" + projectName + ";component/Resources/Themes/" + resource + ".xaml", UriKind.Relative) };
                Resources.MergedDictionaries.Add(r);
            }
        }

        /// <summary>
        /// Registers one factory per page view model type, so asking the UI manager for a page of
        /// that type builds the matching window. The message box and the hint indicator get their
        /// own creators.
        /// </summary>
        private void RegistPageCreators()
        {
            var uiManager = AppManager.Instance.GetManager<IUiManager>();
            uiManager.RegisterMessageBoxCreator(CreateMessageBoxWindow);
            uiManager.RegisterHintMessageIndicatorCreator(() => new HintMessageIndicator());
            uiManager.RegisterPageCreator<IAddReportTitlePageViewModel>(() => new AddReportTitleWindow());
            uiManager.RegisterPageCreator<CustomizeCalculationWindowViewModel>(() => new CustomizeCalculationWindow());
            uiManager.RegisterPageCreator<CustomizeTranslationViewModel>(() => new CustomizeTranslationWindow());
            uiManager.RegisterPageCreator<IReportTemplatePreviewPageViewModel>(() => new ReportTemplatePreviewWindow());
            uiManager.RegisterPageCreator<IAddImageSectionPageViewModel>(() => new AddImageSectionWindow());
            uiManager.RegisterPageCreator<IAddPatientInfoPageViewModel>(() => new AddPatientInfoWindow());
            uiManager.RegisterPageCreator<IAddNormalSignaturePageViewModel>(() => new AddNormalSignatureWindow());
            uiManager.RegisterPageCreator<ISaveReportTemplatePageViewModel>(() => new SaveReportTemplateWindow());
            uiManager.RegisterPageCreator<ISaveClosingReportTemplatePageViewModel>(() => new SaveClosingReportTemplateWindow());
            uiManager.RegisterPageCreator<IPageSizeSettingPageViewModel>(() => new PageSettingWindow());
            uiManager.RegisterPageCreator<IAddFooterPageViewModel>(() => new AddFooterWindow());
            uiManager.RegisterPageCreator<IInsertTablePageViewModel>(() => new InsertTableWindow());
        }

        /// <summary>
        /// Adapts the UI manager's message box delegate to the MessageBoxWindow constructor,
        /// passing the arguments in the same order.
        /// </summary>
        private IMessageBox CreateMessageBoxWindow(string title, string message,
            MessageBoxButtonEnum messageBoxButtonEnum, IPage owner, string negativeText, string positiveText)
        {
            return new MessageBoxWindow(title, message, messageBoxButtonEnum, owner, negativeText, positiveText);
        }
    }
}

/*
 * Hosts a DICOM display panel inside a client application. Initialize must run first: it builds
 * the system setting manager, registers the shared managers in the AppManager singleton, forces
 * the invariant culture and keeps the channel manager. The first CreateDisplayPanel call, from
 * either overload, then does one-time setup (themes, language, page creators, image storager), and
 * each call builds a new view model and panel. Active and UpdateDisplayPanel act on the most
 * recently created view model. The channel methods forward to the channel manager taken from
 * AppManager.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using System.Windows.Threading;
using DicomDisplayPlugin.Manager;
using DicomDisplayPlugin.Managers;
using Alsaren.IUS.Common.Client.Interfaces;
using System.Globalization;
using DisplayPlugin;
using System.Windows.Automation;
using Alsaren.IUS.Common.Log;
using Alsaren.miviVel.Common.Client;
using Alsaren.miviVel.Common.Vid2;
using DicomDisplayPlugin.Managers.DicomMeasure;
using DicomDisplayPlugin.Common.Interfaces;
using DicomDisplayPlugin.Common.Utilities;
using DicomDisplayPlugin.ViewModels;
using DicomDisplayPlugin.ViewModels.DicomMeasure.Results;
using DicomDisplayPlugin.View;
using DicomDisplayPlugin.View.DicomDisplayer.Measure.Settings;
using DicomDisplayPlugin.View.Controls;
using DicomDisplayPlugin.DicomDisplayer;
using DisplayPlugin.Managers.Channel;
using DisplayPlugin.Common.Managers.Interfaces;
using DisplayPlugin.Managers.Interfaces;

namespace DicomDisplayPlugin
{
    public class DicomClientDisplayPlugin : IClientDisplayPlugin
    {
        /// <summary>
        /// Assigned only in Initialize, so the channel methods throw NullReferenceException if they
        /// are called before it.
        /// </summary>
        private IVidChannelManager _vidChannelManager;
        private IPage _iPage;
        private SettingFileHelper _settingFileHelper;
        private UserCommonSettingFileHelper _userCommonSettingHelper;
        private ThirdDicomMultiDisplayPanelViewModel _mainViewModel;
        private bool _active;
        /// <summary>
        /// Set by the first CreateDisplayPanel call from either overload, so the theme, language
        /// and registration steps run once per plugin instance.
        /// </summary>
        private bool _hasInitializeLanguage;
        private SystemSettingManager _systemSettingManager;
        /// <summary>
        /// Kept by Initialize and passed to DisplayPluginImageStorager only during that first panel
        /// creation.
        /// </summary>
        private IDisplayPluginLocalExamImageManager _examImageManager ;

        public bool Active
        {
            get { return _active; }
            // Writes through to the current view model, so setting it before any panel exists
            // throws NullReferenceException. One value drives both IsActive and IsVisible.
            set
            {
                _active = value;
                _mainViewModel.IsActive = value;
                _mainViewModel.IsVisible = value;
            }
        }

        public string Name { get; set; }

        /// <summary>
        /// 判断是否为协同服务端
        /// </summary>
        private bool IsVelrilorServer { get; set; }

        public DicomClientDisplayPlugin()
        {
        }

        /// <summary>
        /// Returns a new ThirdDicomMultiDisplayPanel whose DataContext is a fresh view model. It
        /// relies on Initialize having set _systemSettingManager and _examImageManager.
        /// </summary>
        public object CreateDisplayPanel(IPage iPage, bool hasAIPermission, Action<string> action = null, int aiIndex = -1, string examDataId = "", List<bool> Permission = null)
        {
            // The order is themes, then language, then page creators, then storager. Page creators
            // use the IUiManager registered in Initialize.
            if (!_hasInitializeLanguage)
            {
                LoadLayoutAndThemesForMeasure();
                _systemSettingManager.InitializeLanguage();
                RegistPageCreators();
                DisplayPluginImageStorager.Instance.Initialize(_examImageManager);
                _hasInitializeLanguage = true;
            }

            // A null page keeps the previous owner on the UI manager.
            if (iPage != null)
            {
                _iPage = iPage;
                AppManager.Instance.GetManager<IUiManager>().Owner = _iPage;
            }

            // Replaces the stored view model, so Active and UpdateDisplayPanel no longer reach the
            // panel from an earlier call.
            _mainViewModel = new ThirdDicomMultiDisplayPanelViewModel(hasAIPermission, Permission);

            if (action != null)
            {
                _mainViewModel.UpdateAIDescription = action;
            }

            // Both conditions are needed. For example, aiIndex 0 with examDataId "" skips the
            // update, and so does -1 with any id.
            if (aiIndex >= 0 && !string.IsNullOrEmpty(examDataId))
            {
                _mainViewModel.UpdateAIIndex(aiIndex, examDataId);
            }

            return new ThirdDicomMultiDisplayPanel { DataContext = _mainViewModel };
        }

        /// <summary>
        /// Does nothing until a panel has been created. Permission is assigned even when null,
        /// replacing the list given at creation.
        /// </summary>
        public void UpdateDisplayPanel(Action<string> action=null, int aiIndex=-1, string examDataId="",List<bool> permission = null)
        {
            if (_mainViewModel!=null)
            {
                _mainViewModel.Permission = permission;
                if (action != null)
                {
                    _mainViewModel.UpdateAIDescription = action;
                }

                if (aiIndex >= 0 && !string.IsNullOrEmpty(examDataId))
                {
                    _mainViewModel.UpdateAIIndex(aiIndex, examDataId);
                }
            }
        }

        public void CloseIVidDisplayChannel()
        {
            // The null-conditional call lets this run when no channel is open. The reference is
            // then cleared.
            _vidChannelManager.CurrentDisplayChannel?.Dispose();
            _vidChannelManager.CurrentDisplayChannel = null;
        }

        public void SetDownloadProgress(double progress)
        {
            _vidChannelManager.SetDownloadProgress(progress);
        }

        /// <summary>
        /// Builds and registers managers in dependency order. The settings manager needs its
        /// helpers and folder before InitializeSetting, and the channel manager wraps the proxy
        /// channel manager.
        /// </summary>
        public void Initialize(IDisplayPluginSetting displayPluginSetting, IVidProxyChannelManager proxyChannelManager, IDisplayPluginLocalExamImageManager examImageManager, IVidLocalDataManager vidLocalDataManager)
        {
            var disaptcher = Application.Current.Dispatcher;
            IsVelrilorServer = vidLocalDataManager.IsVelrilorServer;
            var mainDispatcher = new MainDispatcher(disaptcher);

            _systemSettingManager = new SystemSettingManager(displayPluginSetting);

            _settingFileHelper = new SettingFileHelper();
            _userCommonSettingHelper = new UserCommonSettingFileHelper();

            _systemSettingManager.SettingFolder = _settingFileHelper.SettingFileFolder;
            _systemSettingManager.SettingHelper = _settingFileHelper;
            _systemSettingManager.UserCommonSettingHelper = _userCommonSettingHelper;
            _systemSettingManager.SettingFolder = _settingFileHelper.SettingFileFolder;
            AppManager.Instance.RegisterManager<ISystemSettingManager>(_systemSettingManager);
            AppManager.Instance.RegisterManager<IDicomLocalDataManager>(new DicomLocalDataManager(vidLocalDataManager));
            AppManager.Instance.RegisterManager<IUiManager>(new UiManager(mainDispatcher));
            // The default culture applies to threads that do not set their own. The next two lines
            // cover the calling thread, which already exists.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;

            // Runs after the helpers, the folder and the invariant culture are in place.
            _systemSettingManager.InitializeSetting();
            AppManager.Instance.RegisterManager<IImageProcessorManager>(new ImageProcessorManager());
            AppManager.Instance.RegisterManager<IDicomMeasureManager>(new DicomMeasureManager());

            //channel
            AppManager.Instance.RegisterManager<IVidChannelManager>(new VidChannelManager(proxyChannelManager));
            // Read back from AppManager rather than kept from the constructor call above.
            _vidChannelManager = AppManager.Instance.GetManager<IVidChannelManager>();
            _examImageManager = examImageManager;
        }

        public void CreateIVidDisplayChannel(IVidDisplayChannel middlewareVidDisplayChannel)
        {
            // Wraps the middleware channel and makes it the channel manager's current channel.
            _vidChannelManager.CurrentDisplayChannel = new VidDisplayChannel(middlewareVidDisplayChannel);
        }

        /// <summary>
        /// Registers a factory for the hint message window and factories for two settings windows,
        /// keyed by their view model interfaces.
        /// </summary>
        private void RegistPageCreators()
        {
            var manager = AppManager.Instance.GetManager<IUiManager>();

            manager.RegisterHintMessageIndicatorCreator(() => new HintMessageWindow());

            manager.RegisterPageCreator<IMeasureDicomSettingViewModel>(() => new MeasureDicomSettingWindow(), false);
            manager.RegisterPageCreator<IOptionSettingWindowViewModel>(() => new OptionSettingWindow(), false);
        }

        private void LoadLayoutAndThemesForMeasure()
        {
            //type

            var types = new[] { "ThirdCinePlayer", "DicomDisplayPluginButton","System" };
            // Each name becomes a pack URI. For example, "System" gives
            // /DicomDisplayPlugin;component/Resources/Themes/Themes.System.xaml.
            foreach (var item in types)
            {
                var resourcePath =
                    $"/DicomDisplayPlugin;component/Resources/Themes/Themes.{item}.xaml";
                AddResourceDictionary(Application.Current.Resources.MergedDictionaries, resourcePath);
            }
        }

        /// <summary>
        /// Skips a null collection or an empty path. Load failures are logged, not thrown: an
        /// IOException is logged as info and any other exception as an error.
        /// </summary>
        private static void AddResourceDictionary(
            Collection<ResourceDictionary> mergedDictionaries,
            string resourcePath,
            UriKind uriKind = UriKind.Relative)
        {
            if (mergedDictionaries == null)
                return;

            if (string.IsNullOrEmpty(resourcePath))
                return;

            try
            {
                // Setting Source loads the XAML at once, so a missing resource fails here, before
                // the Add.
                var dict = new ResourceDictionary { Source = new Uri(resourcePath, uriKind) };
                mergedDictionaries.Add(dict);
            }
            catch (IOException)
            {
                //不存在的文件
                Logger.WriteLineInfo("ResourceDictionary:" + resourcePath + " not found!");
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Failed load ResourceDictionary from:{resourcePath} ,ex:{ex}");
            }
        }

        #region 兼容快速措施
        /// <summary>
        /// Same steps as the first overload, but without a hasAIPermission parameter.
        /// </summary>
        public object CreateDisplayPanel(IPage iPage, List<bool> Permission = null, Action<string> action = null, int aiIndex = -1, string examDataId = "")
        {
            if (!_hasInitializeLanguage)
            {
                LoadLayoutAndThemesForMeasure();
                _systemSettingManager.InitializeLanguage();
                RegistPageCreators();
                DisplayPluginImageStorager.Instance.Initialize(_examImageManager);
                _hasInitializeLanguage = true;
            }

            if (iPage != null)
            {
                _iPage = iPage;
                AppManager.Instance.GetManager<IUiManager>().Owner = _iPage;
            }

            // AI permission is always false for this overload.
            _mainViewModel = new ThirdDicomMultiDisplayPanelViewModel(false, Permission);

            if (action != null)
            {
                _mainViewModel.UpdateAIDescription = action;
            }

            if (aiIndex >= 0 && !string.IsNullOrEmpty(examDataId))
            {
                _mainViewModel.UpdateAIIndex(aiIndex, examDataId);
            }

            return new ThirdDicomMultiDisplayPanel { DataContext = _mainViewModel };
        }
        #endregion
    }
}

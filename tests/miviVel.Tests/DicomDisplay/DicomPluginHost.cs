/*
 * Serves tests as the host of the DICOM display plug-in. One shared object acts as the plug-in's
 * settings, local data store, proxy channel, display channel and main dispatcher. Start builds
 * that object on its first call and registers the plug-in's managers in AppManager.Instance, so it
 * has to run before any of those managers is looked up. The data store keeps models in the public
 * Stored dictionary by Id, and the dispatcher runs each action synchronously on the caller's
 * thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using System.Threading.Tasks;
using DicomDisplayPlugin.Common.Interfaces;
using DicomDisplayPlugin.Common.Utilities;
using DicomDisplayPlugin.Manager;
using DicomDisplayPlugin.Managers;
using DicomDisplayPlugin.Managers.DicomMeasure;
using DisplayPlugin.Common.Managers.Interfaces;
using DisplayPlugin.Managers.Interfaces;
using DisplayPlugin.Managers.Interfaces.Data;

namespace miviVel.Tests.DicomDisplay
{
    /// <summary>
    /// What the host hands the plug-in (its settings and local data store), and the plug-in's
    /// managers registered in its AppManager the way Initialize registers them.
    /// </summary>
    internal class DicomPluginHost : IDisplayPluginSetting, IVidLocalDataManager, IVidProxyChannelManager, IVidDisplayChannel, IMainDispatcher
    {
        /// <summary>
        /// Set by the first Start call and reused by later calls, so the managers are registered in
        /// AppManager only once per process.
        /// </summary>
        private static DicomPluginHost _instance;

        /// <summary>Models the host's store holds, by id.</summary>
        public readonly Dictionary<string, IVidStorage> Stored = new Dictionary<string, IVidStorage>();

        public static DicomPluginHost Start()
        {
            if (_instance == null)
            {
                // Assigned before NewSettingManager runs, so the setting manager and the managers
                // after it receive this host instead of null.
                _instance = new DicomPluginHost();
                var settings = NewSettingManager();
                // Removing the user common setting file makes each run begin from default settings
                // rather than ones a previous run saved. File.Delete does nothing when the file is
                // absent.
                File.Delete(Path.Combine(settings.SettingFolder, "UserCommonSetting.conf"));
                AppManager.Instance.RegisterManager<ISystemSettingManager>(settings);
                AppManager.Instance.RegisterManager<IDicomLocalDataManager>(new DicomLocalDataManager(_instance));
                AppManager.Instance.RegisterManager<IUiManager>(new UiManager(_instance));
                // Settings are initialized only after the data and UI managers are registered, and
                // the measure manager is registered after that.
                settings.InitializeSetting();
                AppManager.Instance.RegisterManager<IDicomMeasureManager>(new DicomMeasureManager());
            }
            return _instance;
        }

        /// <summary>A setting manager joined to its files as Initialize joins it.</summary>
        public static SystemSettingManager NewSettingManager()
        {
            var settingFileHelper = new SettingFileHelper();
            // The owner passed is the static _instance, so a call made before Start gives the
            // manager a null host.
            return new SystemSettingManager(_instance)
            {
                SettingFolder = settingFileHelper.SettingFileFolder,
                SettingHelper = settingFileHelper,
                UserCommonSettingHelper = new UserCommonSettingFileHelper(),
            };
        }

        /// <summary>
        /// Fixed values the plug-in reads as its settings: cine auto-play on in Loop mode at
        /// interval 10, no video division, no AI diagnosis, en-US language, high image quality and
        /// an empty logger path.
        /// </summary>
        public bool AutoPlayCine => true;
        public bool AutoDivideVideo => false;
        public bool AIDiagnosis => false;
        public int CineInterval => 10;
        public VidCinePlayMode CinePlayMode => VidCinePlayMode.Loop;
        public string Language => "en-US";
        public VidImageQuality ImageQuelity => VidImageQuality.High;
        public string LoggerPath => "";

        /// <summary>The exam the host's channel shows.</summary>
        public VidExamData Exam { get; set; }

        public event EventHandler<bool> IsLoagingStateChanged;
        public event EventHandler<int> ImageAchieved;
        public Action<string, bool> Share => (token, isMovie) => { };
        public Task ClearDisplayCacheAsync() => Task.CompletedTask;
        public Task CloseCurrentDisplayChannelAsync() => Task.CompletedTask;
        /// <summary>
        /// Returns whatever Exam a test assigned, and null until one is assigned.
        /// </summary>
        public VidExamData ExamData => Exam;
        public byte[] ExtendedData => null;
        public int ImageCount => 0;
        public double FrameRate => 0;
        public byte[] GetImageData(int index) => null;
        public void DownloadImageData(int index, bool force) { }
        public void DownloadImageDatas(List<int> indices) { }
        public void Dispose() { }

        /// <summary>The host's main thread: actions run at once on the caller's.</summary>
        public void Invoke(Action action) => action();
        /// <summary>
        /// BeginInvoke is synchronous as well, so work the plug-in posts has finished when the call
        /// returns, and its exceptions reach the caller.
        /// </summary>
        public void BeginInvoke(Action action) => action();

        public string AccountId => "account";
        public bool IsVelrilorServer { get; set; }

        /// <summary>
        /// Storing a model whose Id is already present replaces the earlier model, and a null Id
        /// throws from the dictionary.
        /// </summary>
        public void Store<T>(T model) where T : class, IVidStorage => Stored[model.Id] = model;
        /// <summary>
        /// Returns null for a null id, an unknown id, or a stored model that is not a T.
        /// </summary>
        public T Get<T>(string id) where T : class, IVidStorage => id != null && Stored.TryGetValue(id, out var model) ? model as T : null;
        /// <summary>
        /// Removing an id that is not stored does nothing.
        /// </summary>
        public void Delete<T>(T model) where T : class, IVidStorage => Stored.Remove(model.Id);
        public void Delete<T>(string id) where T : class, IVidStorage => Stored.Remove(id);
        public void StoreMany<T>(IList<T> models) where T : class, IVidStorage => throw new NotSupportedException();
        public void Delete<T>(Expression<Func<T, bool>> func) where T : class, IVidStorage => throw new NotSupportedException();
        public IEnumerable<T> GetAll<T>() where T : class, IVidStorage => throw new NotSupportedException();
        public IEnumerable<T> GetMany<T>(Expression<Func<T, bool>> func) where T : class, IVidStorage => throw new NotSupportedException();
        public void DeleteMany<T>(IList<string> ids) where T : class, IVidStorage => throw new NotSupportedException();
        public void DeleteMany<T>(IEnumerable<T> models) where T : class, IVidStorage => throw new NotSupportedException();
        public void DeleteAll<T>() where T : class, IVidStorage => throw new NotSupportedException();
    }
}

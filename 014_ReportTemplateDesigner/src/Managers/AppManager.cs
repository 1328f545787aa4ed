/*
 * Keeps one shared registry of client managers, keyed by the type argument they were registered
 * under. Initialize fills it once with a UiManager and a ReportTemplateManager built over the
 * given storage. Callers fetch each one through GetManager with that same interface type, and
 * DisposeAllManagers tears them down.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Alsaren.IUS.Common.Client;
using Alsaren.IUS.Common.Log;

namespace ReportTemplateDesigner.Managers
{
    internal class AppManager
    {
        /// <summary>
        /// Static, so the once-only guard covers the whole process; it is set only after both
        /// registrations succeed.
        /// </summary>
        private static bool _initialized = false;

        private readonly Dictionary<Type, IClientManager> _managers = new Dictionary<Type, IClientManager>();

        private static AppManager _instance;

        public static AppManager Instance => _instance ?? (_instance = new AppManager());

        /// <summary>
        /// Keyed by typeof(T), not the runtime type, so a manager registered as IUiManager is found
        /// only by GetManager&lt;IUiManager&gt;().
        /// </summary>
        public void RegisterManager<T>(T instance) where T : IClientManager
        {
            var type = typeof(T);
            if (_managers.ContainsKey(type))
                throw new DuplicateNameException($"Type {type} already exists.");

            _managers[type] = instance;
        }

        #region Dispose

        public void DisposeAllManagers()
        {
            // Disposes in reverse of the dictionary's enumeration order; each failure is logged
            // and the loop goes on, so one manager's error does not stop the rest.
            foreach (var manager in _managers.Reverse())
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

        #endregion

        public T GetManager<T>() where T : IClientManager
        {
            var type = typeof(T);
            if (_managers.ContainsKey(type))
                return (T) _managers[type];

            throw new NullReferenceException($"Can not find instance for type{type}");
        }

        public void Initialize(ReportTemplateStorage reportTemplateStorage)
        {
            try
            {
                if (_initialized)
                {
                    Logger.WriteLineInfo("Has been Initialized");
                    return;
                }

                Instance.RegisterManager<IUiManager>(new UiManager());
                Instance.RegisterManager<IReportTemplateManager>(new ReportTemplateManager(reportTemplateStorage));
                

                _initialized = true;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Initialize Error:{ex}");
            }
        }
    }
}

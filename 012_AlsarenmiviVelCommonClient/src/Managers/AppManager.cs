using System;
using System.Collections.Concurrent;

namespace Alsaren.miviVel.Common.Client.Managers
{
    /// <summary>
    /// The client's registry of managers: the shell registers one instance per manager interface
    /// at start, and view models look them up by interface.
    /// </summary>
    public class AppManager
    {
        private readonly ConcurrentDictionary<Type, object> _managers = new ConcurrentDictionary<Type, object>();

        /// <summary>
        /// Whether the user agreed to the privacy policy (the shell sets it from the local data at start).
        /// </summary>
        public static bool AgreedPrivacyPolicy { get; set; }

        /// <summary>
        /// The one registry of the process.
        /// </summary>
        public static AppManager Instance { get; } = new AppManager();

        /// <summary>
        /// Registers (or replaces) the manager serving interface T.
        /// </summary>
        public void RegisterManager<T>(T manager) where T : class
        {
            _managers[typeof(T)] = manager;
        }

        /// <summary>
        /// The manager registered for T; null when none is.
        /// </summary>
        public T GetManager<T>() where T : class
        {
            return _managers.TryGetValue(typeof(T), out var manager) ? (T)manager : null;
        }
    }
}

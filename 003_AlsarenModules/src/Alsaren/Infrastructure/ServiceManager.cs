using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Threading;

namespace Alsaren.Infrastructure
{
    /// <summary>
    /// The program's service registry: the host registers each service under its interface at
    /// start-up and the modules find it with <see cref="GetService{T}"/>.
    /// </summary>
    public class ServiceManager
    {
        private readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

        /// <summary>The one registry.</summary>
        public static ServiceManager Instance { get; } = new ServiceManager();

        /// <summary>The program's folder (the data folders lie beside it, under ..\etc).</summary>
        public static string RootPath { get; set; } = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>The folder of the user's own tables and settings.</summary>
        public static string UserDefinedPath { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Alsaren", "UserDefined");

        private static Dispatcher _mainDispatcher;

        /// <summary>The dispatcher of the program's main thread (the program sets it at start-up;
        /// otherwise the dispatcher of the first thread that asks).</summary>
        public static Dispatcher MainDispatcher
        {
            get { return _mainDispatcher ?? (_mainDispatcher = Dispatcher.CurrentDispatcher); }
            set { _mainDispatcher = value; }
        }

        /// <summary>Registers <paramref name="service"/> under <typeparamref name="T"/>, replacing any other.</summary>
        public void RegisterService<T>(T service)
        {
            lock (_services)
            {
                _services[typeof(T)] = service;
            }
        }

        /// <summary>The service registered under <typeparamref name="T"/>, or null.</summary>
        public T GetService<T>() where T : class
        {
            return GetService(typeof(T)) as T;
        }

        /// <summary>The service registered under <paramref name="type"/>, or null.</summary>
        public object GetService(Type type)
        {
            lock (_services)
            {
                object service;
                return _services.TryGetValue(type, out service) ? service : null;
            }
        }

        /// <summary>Forgets every service.</summary>
        public void Clear()
        {
            lock (_services)
            {
                _services.Clear();
            }
        }
    }
}

/*
 * Holds one object per registered type in a process-wide lookup reached through the lazily created
 * Instance, so parts of the plugin can register a manager once and later fetch it by the same
 * type. Lookups key on the generic type argument, not on the object's runtime type. An object
 * registered under an interface type is therefore found only by asking for that same interface.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Alsaren.IUS.Common.Client.Interfaces;
using Alsaren.IUS.Common.Log;

namespace DicomDisplayPlugin.Manager
{
    public class AppManager
    {
        private readonly Dictionary<Type, object> _managers = new Dictionary<Type, object>();

        public AppManager()
        {
        }

        private static AppManager _instance;

        public static AppManager Instance
        {
            get { return _instance ?? (_instance = new AppManager()); }
        }

        public void RegisterManager<T>(T instance)
        {
            try
            {
                var instanceType = typeof(T);
                // A duplicate registration throws and is caught below, so it is only logged: the
                // first instance stays and the caller sees no error.
                if (_managers.ContainsKey(instanceType))
                {
                    throw new DuplicateNameException($"Type {instanceType} already exists.");
                }

                _managers[instanceType] = instance;
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"RegisterManager Err:{e}");
            }
        }

        public T GetManager<T>()
        {
            var type = typeof(T);
            if (_managers.ContainsKey(type))
            {
                return (T)_managers[type];
            }
            else
            {
                // Fails loudly when the type was never registered; TryGetManager is the variant
                // that returns default instead.
                throw new NullReferenceException($"Can not find instance for type{type}");
            }
        }

        public void TryGetManager<T>(out T manager)
        {
            try
            {
                var type = typeof(T);
                if (_managers.ContainsKey(type))
                {
                    manager = (T)_managers[type];
                }
                else
                {
                    manager = default(T);
                }
            }
            catch
            {
                manager = default(T);
            }
        }
    }
}

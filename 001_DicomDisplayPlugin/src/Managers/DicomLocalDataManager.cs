/*
 * Routes storage calls either to a wrapped local-database data manager or to a file storage chosen
 * by model type. Models that implement ILocalDbVIdStorage go to the wrapped manager. Models that
 * implement IVidFileStorage go to the StorageBase registered in _fileStorages for their type; when
 * no storage is registered, the call does nothing, or returns null from Get. The constructor
 * builds that registry and initializes each storage before any call can reach it. The list and
 * bulk operations throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using DicomDisplayPlugin.Common.Utilities;
using DicomDisplayPlugin.Managers.Local;
using DisplayPlugin.Managers.Interfaces;
using DisplayPlugin.Managers.Interfaces.Data;

namespace DicomDisplayPlugin.Managers
{
    public class DicomLocalDataManager : IDicomLocalDataManager, IVidLocalDataManager
    {
        /// <summary>
        /// 账号AccountId
        /// </summary>
        public string AccountId => _vidLocalDataManager.AccountId;

        private readonly IVidLocalDataManager _vidLocalDataManager;
        /// <summary>
        /// Maps a model type to the storage that handles it; several types may share one storage
        /// instance. Only SectionParameters is registered, backed by a SettingStorage.
        /// </summary>
        private readonly Dictionary<Type, StorageBase> _fileStorages;

        public bool IsVelrilorServer { get; set; }

        public DicomLocalDataManager(IVidLocalDataManager vidLocalDataManager)
        {
            _vidLocalDataManager = vidLocalDataManager;
            var settingStorage = new SettingStorage();
            _fileStorages = new Dictionary<Type, StorageBase>
            {
                { typeof(SectionParameters), settingStorage },
            };
            // Runs last so every registered storage is initialized before the object can be used.
            Initialize();
        }

        private void Initialize()
        {
            // Distinct makes a storage shared by several types initialize only once.
            foreach (var storageBase in _fileStorages.Values.Distinct())
            {
                storageBase.Initialize();
            }
        }

        #region IVidLocalDataManager

        public void Store<T>(T model) where T : class, IVidStorage
        {
            // The database check comes first, so a model that implements both interfaces is stored
            // only by the wrapped manager.
            if (model is ILocalDbVIdStorage)
            {
                _vidLocalDataManager.Store(model);
                return;
            }
            if (model is IVidFileStorage)
            {
                // Matches the exact runtime type, so an instance of a subclass of a registered
                // type finds no storage and is silently skipped.
                var type = model.GetType();
                if (_fileStorages.ContainsKey(type))
                {
                    _fileStorages[type].Store(model);
                }
            }
        }

        public void StoreMany<T>(IList<T> models) where T : class, IVidStorage
        {
            throw new NotSupportedException();
        }

        public void Delete<T>(T model) where T : class, IVidStorage
        {
            // Routed like Store: database models first, then file storages by exact runtime type.
            if (model is ILocalDbVIdStorage)
            {
                _vidLocalDataManager.Delete(model);
                return;
            }
            if (model is IVidFileStorage)
            {
                var type = model.GetType();
                if (_fileStorages.ContainsKey(type))
                {
                    _fileStorages[type].Delete(model);
                }
            }
        }

        public void Delete<T>(string id) where T : class, IVidStorage
        {
            // This overload matches on the generic argument T, not on an instance's runtime type.
            var type = typeof(T);
            if (typeof(ILocalDbVIdStorage).IsAssignableFrom(type))
            {
                _vidLocalDataManager.Delete<T>(id);
                return;
            }
            if (typeof(IVidFileStorage).IsAssignableFrom(type))
            {
                if (_fileStorages.ContainsKey(type))
                {
                    _fileStorages[type].Delete<T>(id);
                }
            }
        }

        public void Delete<T>(Expression<Func<T, bool>> func) where T : class, IVidStorage
        {
            var type = typeof(T);
            // This branch has no return, unlike the other overloads. A type that implements both
            // interfaces has the predicate applied by the wrapped manager and then by its file
            // storage.
            if (typeof(ILocalDbVIdStorage).IsAssignableFrom(type))
            {
                _vidLocalDataManager.Delete(func);
            }
            if (typeof(IVidFileStorage).IsAssignableFrom(type))
            {
                if (_fileStorages.ContainsKey(type))
                {
                    _fileStorages[type].Delete(func);
                }
            }
        }

        public T Get<T>(string id) where T : class, IVidStorage
        {
            var type = typeof(T);
            if (typeof(ILocalDbVIdStorage).IsAssignableFrom(type))
            {
                return _vidLocalDataManager.Get<T>(id);
            }
            if (typeof(IVidFileStorage).IsAssignableFrom(type))
            {
                if (_fileStorages.ContainsKey(type))
                {
                    return _fileStorages[type].Get<T>(id);
                }
            }
            // Reached when T implements neither interface, or is a file type with no registered
            // storage; the result is null.
            return default(T);
        }

        public IEnumerable<T> GetAll<T>() where T : class, IVidStorage
        {
            throw new NotSupportedException();
        }

        public IEnumerable<T> GetMany<T>(Expression<Func<T, bool>> func) where T : class, IVidStorage
        {
            throw new NotSupportedException();
        }

        public void DeleteMany<T>(IList<string> ids) where T : class, IVidStorage
        {
            throw new NotSupportedException();
        }

        public void DeleteMany<T>(IEnumerable<T> models) where T : class, IVidStorage
        {
            throw new NotSupportedException();
        }

        public void DeleteAll<T>() where T : class, IVidStorage
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}

using DisplayPlugin.Managers.Interfaces.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;

namespace DicomDisplayPlugin.Managers.Local
{
    /// <summary>
    /// Base for local stores. Only Store, GetAll and Get by key are required, while the other
    /// operations default to no-ops or empty results.
    /// </summary>
    internal abstract class StorageBase
    {
        protected StorageBase()
        {
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public void Initialize()
        {
            this.OnInitialize();
        }

        /// <summary>
        /// Called when on initialize.
        /// </summary>
        protected virtual void OnInitialize()
        {
        }

        /// <summary>
        /// Stores the specified model.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="model">The model.</param>
        public abstract void Store<T>(T model) where T : class, IVidStorage;

        /// <summary>
        /// Deletes the specified model.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="model">The model.</param>
        public virtual void Delete<T>(T model) where T : class, IVidStorage
        {
        }

        /// <summary>
        /// Deletes the specified identifier.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="id">The identifier.</param>
        public virtual void Delete<T>(string id) where T : class, IVidStorage
        {
        }

        /// <summary>
        /// get all data that meets conditions in local
        /// </summary>
        /// <typeparam name="T">A Model Type</typeparam>
        /// <param name="func">查询条件</param>
        /// <returns>return all data that meets conditions</returns>
        public virtual IEnumerable<T> GetMany<T>(Expression<Func<T, bool>> func) where T : class, IVidStorage
        {
            // The default ignores the condition and returns an empty list, so overriding stores
            // must supply their own filtering.
            return new List<T>();
        }

        /// <summary>
        /// 批量通过ids删除Model
        /// </summary>
        /// <param name="ids">identifier list</param>
        public virtual void DeleteMany<T>(IList<string> ids) where T : class, IVidStorage
        {
            // Each id goes through Delete by id, which does nothing unless a subclass overrides
            // it.
            foreach (var id in ids)
            {
                Delete<T>(id);
            }
        }

        /// <summary>
        /// 批量存储相同的Model
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="models">Same Model List</param>
        public virtual void StoreMany<T>(IList<T> models) where T : class, IVidStorage
        {
            // Stores one by one with no rollback, so a failure part-way leaves earlier models
            // already stored.
            foreach ( T model in models)
            {
                Store<T>(model);
            }
        }

        public abstract IEnumerable<T> GetAll<T>() where T : class, IVidStorage;

        /// <summary>
        /// 批量通过查询条件删除Model
        /// </summary>
        /// <param name="func">按查询条件删除</param>
        public virtual void Delete<T>(Expression<Func<T, bool>> func) where T : class, IVidStorage
        {
        }

        /// <summary>
        /// 通过model获得model
        /// </summary>
        /// <param name="item">model</param>
        /// <returns></returns>
        public virtual T Get<T>(T item) where T: class, IVidStorage
        {
            // The default just hands back the given instance without any lookup.
            return item;
        }

        /// <summary>
        /// Gets the key.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public abstract T Get<T>(string key) where T : class, IVidStorage;

        /// <summary>
        /// Creates the folder if not exist.
        /// </summary>
        /// <param name="path">The path.</param>
        protected void CreateFolderIfNotExist(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        /// <summary>
        /// Gets the files by path.
        /// </summary>
        /// <param name="folderPath">The folder path.</param>
        /// <returns>files</returns>
        protected FileInfo[] GetFilesByPath(string folderPath)
        {
            if (Directory.Exists(folderPath))
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(folderPath);
                // This returns only top-level files. A missing folder gives an empty array rather
                // than an exception.
                return directoryInfo.GetFiles();
            }
            else
            {
                return new FileInfo[0];
            }
        }

        internal virtual void DeleteAll<T>() where T : class, IVidStorage
        {
            throw new NotSupportedException();
        }
    }
}

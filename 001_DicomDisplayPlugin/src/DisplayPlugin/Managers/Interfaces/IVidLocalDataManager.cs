using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using DisplayPlugin.Managers.Interfaces.Data;

namespace DisplayPlugin.Managers.Interfaces
{
    /// <summary>
    /// The host's local data store.
    /// </summary>
    public interface IVidLocalDataManager
    {
        /// <summary>The signed-in account.</summary>
        string AccountId { get; }

        /// <summary>Whether the host is the collaboration server.</summary>
        bool IsVelrilorServer { get; set; }

        /// <summary>Stores a model.</summary>
        void Store<T>(T model) where T : class, IVidStorage;

        /// <summary>Stores models.</summary>
        void StoreMany<T>(IList<T> models) where T : class, IVidStorage;

        /// <summary>Deletes a model.</summary>
        void Delete<T>(T model) where T : class, IVidStorage;

        /// <summary>Deletes a model by id.</summary>
        void Delete<T>(string id) where T : class, IVidStorage;

        /// <summary>Deletes the models matching a condition.</summary>
        void Delete<T>(Expression<Func<T, bool>> func) where T : class, IVidStorage;

        /// <summary>Gets a model by id, or null.</summary>
        T Get<T>(string id) where T : class, IVidStorage;

        /// <summary>Gets every model of a type.</summary>
        IEnumerable<T> GetAll<T>() where T : class, IVidStorage;

        /// <summary>Gets the models matching a condition.</summary>
        IEnumerable<T> GetMany<T>(Expression<Func<T, bool>> func) where T : class, IVidStorage;

        /// <summary>Deletes models by id.</summary>
        void DeleteMany<T>(IList<string> ids) where T : class, IVidStorage;

        /// <summary>Deletes models.</summary>
        void DeleteMany<T>(IEnumerable<T> models) where T : class, IVidStorage;

        /// <summary>Deletes every model of a type.</summary>
        void DeleteAll<T>() where T : class, IVidStorage;
    }
}

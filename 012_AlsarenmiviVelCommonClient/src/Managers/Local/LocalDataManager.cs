using System;
using System.IO;
using System.Linq;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Newtonsoft.Json;

namespace Alsaren.miviVel.Common.Client.Managers.Local
{
    /// <summary>
    /// Keeps the client's local data as JSON files, one per data type, in a folder.
    /// </summary>
    public class LocalDataManager : ILocalDataManager
    {
        private readonly string _folder;
        private AccountProfileConfig _accountProfileConfig;

        /// <summary>
        /// Creates the manager over the folder (created when missing).
        /// </summary>
        public LocalDataManager(string folder)
        {
            _folder = folder;
            Directory.CreateDirectory(folder);
        }

        /// <inheritdoc />
        public AccountProfileConfig AccountProfileConfig => _accountProfileConfig ?? (_accountProfileConfig = Get<AccountProfileConfig>());

        /// <inheritdoc />
        public AccountProfile ProfileOfLastLogin => AccountProfileConfig.AccountProfileItem.ProfileOfLastLogin;

        /// <inheritdoc />
        public string AccountId => ProfileOfLastLogin?.AccountId ?? string.Empty;

        /// <inheritdoc />
        public void Store<T>(T data)
        {
            File.WriteAllText(PathOf(typeof(T)), JsonConvert.SerializeObject(data, Formatting.Indented));
        }

        /// <inheritdoc />
        public T Get<T>() where T : class, new()
        {
            var path = PathOf(typeof(T));
            return File.Exists(path) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(path)) ?? new T() : new T();
        }

        private string PathOf(Type type)
        {
            return Path.Combine(_folder, type.Name + ".json");
        }
    }
}

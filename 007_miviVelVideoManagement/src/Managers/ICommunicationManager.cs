using System;
using System.Threading.Tasks;

namespace miviVel.Video.Management.Managers
{
    /// <summary>
    /// Runs calls on the program's service clients (see <see cref="BaseManager"/>).
    /// </summary>
    public interface ICommunicationManager : IBaseManager
    {
        /// <summary>Runs one call on the service clients.</summary>
        Task<T> ExecuteServiceAsync<T>(Func<IClientServiceSet, Task<T>> call);
    }
}

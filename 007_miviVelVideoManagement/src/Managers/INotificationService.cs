using System.Threading.Tasks;

namespace miviVel.Video.Management.Managers
{
    /// <summary>
    /// Tells the server how a notified operation ended.
    /// </summary>
    public interface INotificationService
    {
        /// <summary>Reports whether the operation of a message succeeded.</summary>
        Task<bool> AccomplishAsync(string msgId, string bizId);
    }
}

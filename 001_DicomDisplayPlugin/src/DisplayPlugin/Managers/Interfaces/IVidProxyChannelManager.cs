using System;
using System.Threading.Tasks;

namespace DisplayPlugin.Managers.Interfaces
{
    /// <summary>
    /// The host's manager of the channels it downloads exams through.
    /// </summary>
    public interface IVidProxyChannelManager
    {
        /// <summary>
        /// Raised when the host starts or stops loading a channel.
        /// </summary>
        event EventHandler<bool> IsLoagingStateChanged;

        /// <summary>
        /// Shares a file by its token; the flag tells whether it is a movie.
        /// </summary>
        Action<string, bool> Share { get; }

        /// <summary>
        /// Clears the cached frames.
        /// </summary>
        Task ClearDisplayCacheAsync();

        /// <summary>
        /// Closes the channel shown.
        /// </summary>
        Task CloseCurrentDisplayChannelAsync();
    }
}

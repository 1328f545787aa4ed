using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces
{
    /// <summary>
    /// The channels showing exam data.
    /// </summary>
    public interface IDisplayChannelManager
    {
        /// <summary>The channel shown now.</summary>
        IDisplayChannel CurrentDisplayChannel { get; }

        /// <summary>Raised when loading starts (true) or ends.</summary>
        event EventHandler<bool> IsLoagingStateChanged;

        /// <summary>Raised when saving an image starts (true) or ends.</summary>
        event EventHandler<bool> SaveLocalImage;

        /// <summary>Opens a channel on the exam data.</summary>
        Task RequestCreateDisplayChannelAsync(ExamData examData);
    }
}

using System;
using System.Threading.Tasks;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;

namespace Alsaren.miviVel.Common.Client.Managers.Lorvizo
{
    /// <summary>
    /// Opens display channels: downloads the exam data through the exam data manager and makes
    /// the channel on its file the current one.
    /// </summary>
    public class DisplayChannelManager : IDisplayChannelManager
    {
        private readonly ExamDataManager _examDataManager;

        /// <summary>
        /// Creates the manager downloading through <paramref name="examDataManager"/>.
        /// </summary>
        public DisplayChannelManager(ExamDataManager examDataManager)
        {
            _examDataManager = examDataManager;
        }

        /// <inheritdoc />
        public IDisplayChannel CurrentDisplayChannel { get; private set; }

        /// <inheritdoc />
        public event EventHandler<bool> IsLoagingStateChanged;

        /// <inheritdoc />
        public event EventHandler<bool> SaveLocalImage;

        /// <inheritdoc />
        public async Task RequestCreateDisplayChannelAsync(ExamData examData)
        {
            IsLoagingStateChanged?.Invoke(this, true);
            try
            {
                var path = await _examDataManager.DownloadAsync(examData).ConfigureAwait(false);
                if (path != null)
                {
                    CurrentDisplayChannel = new DisplayChannel(examData, path);
                }
            }
            finally
            {
                IsLoagingStateChanged?.Invoke(this, false);
            }
        }
    }
}

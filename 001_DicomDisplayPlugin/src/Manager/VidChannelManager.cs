/*
 * Wraps a proxy channel manager: it forwards the proxy's loading-state events with this object as
 * sender and passes cache clearing and channel closing through to it. It also tracks the display
 * channel currently in use and disposes the old one whenever it is replaced. Callers push download
 * progress in through SetDownloadProgress, and it is rebroadcast as an event.
 */
using System;
using System.Threading.Tasks;
using DicomDisplayPlugin.Common.Interfaces;
using DisplayPlugin.Common.Managers.Interfaces;
using DisplayPlugin.Managers.Interfaces;
using Alsaren.IUS.Common.Log;

namespace DicomDisplayPlugin.Manager
{
    public class VidChannelManager : IVidChannelManager
    {
        private readonly IVidProxyChannelManager _proxyChannelManager;

        public event EventHandler<double> DownloadProgressChanged;
        public event EventHandler CurrentDisplayChannelChanged;
        public event EventHandler<bool> IsLoagingStateChanged;

        public Action<string, bool> Share { get; set; }

        private IVidDisplayChannel _currentDisplayChannel;
        public IVidDisplayChannel CurrentDisplayChannel
        {
            get => _currentDisplayChannel;
            set
            {
                // Assigning the same channel again does nothing. Assigning a new one, or null,
                // disposes the previous channel before the swap and then raises
                // CurrentDisplayChannelChanged.
                if (_currentDisplayChannel != value)
                {
                    _currentDisplayChannel?.Dispose();
                    _currentDisplayChannel = value;
                    OnCurrentDisplayChannelChanged();
                }
            }
        }

        public VidChannelManager(IVidProxyChannelManager proxyChannelManager)
        {
            _proxyChannelManager = proxyChannelManager;
            // Share is read from the proxy once here, so a later change to the proxy's Share is
            // not picked up.
            Share = proxyChannelManager.Share;
            _proxyChannelManager.IsLoagingStateChanged += _OnProxyIsLoagingStateChanged;
        }

        /// <summary>
        /// The value is passed on unchanged, with no range check.
        /// </summary>
        public void SetDownloadProgress(double progress)
        {
            OnDownloadProgressChanged(progress);
        }

        protected virtual void OnDownloadProgressChanged(double e)
        {
            DownloadProgressChanged?.Invoke(this, e);
        }

        protected virtual void OnCurrentDisplayChannelChanged()
        {
            Logger.WriteLineInfo($"OnVidChannelManagerChanged - current:{CurrentDisplayChannel}");
            CurrentDisplayChannelChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            // Only detaches from the proxy; the current display channel is not disposed here.
            _proxyChannelManager.IsLoagingStateChanged -= _OnProxyIsLoagingStateChanged;
        }

        private void _OnProxyIsLoagingStateChanged(object sender, bool e)
        {
            OnIsLoagingStateChanged(e);
        }

        protected virtual void OnIsLoagingStateChanged(bool e)
        {
            this.IsLoagingStateChanged?.Invoke(this, e);
        }

        public async Task ClearDisplayCacheAsync()
        {
            await _proxyChannelManager.ClearDisplayCacheAsync();
        }
        public async Task CloseCurrentDisplayChannelAsync()
        {
            await _proxyChannelManager.CloseCurrentDisplayChannelAsync();
        }
    }
}

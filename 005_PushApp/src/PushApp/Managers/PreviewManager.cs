/*
 * Starts and stops preview capture through DataProviderManager, tagging camera previews
 * "PreviewCamera" and terminal previews "PreviewTerminal". The preview frames that come back are
 * relayed to PipeServerManager under the same tags. Because the tag names the pipe opened by
 * StartPipe, frames reach the peer only while that pipe is open.
 */
using System;
using Accord.Video.DirectShow;
using PushApp.Helpers;
using miviVel.Windows.Player;
using Alsaren.miviVel.Push.Configuration;

namespace PushApp.Managers
{
    /// <summary>
    /// Manage all video preview window
    /// </summary>
    public class PreviewManager : IDisposable
    {
        private static PreviewManager _instance;

        public static PreviewManager Instance => _instance ?? (_instance = new PreviewManager());
        /// <summary>
        /// init default
        /// </summary>
        private PreviewManager()
        {
            // Subscriptions are made when Instance is first touched; preview frames raised before
            // that are not relayed.
            DataProviderManager.Instance.PreviewTerminalFrameReceived += OnPreviewTermianlFrameReceived;
            DataProviderManager.Instance.PreviewCameraFrameReceived += OnPreviewCameraFrameReceived;
        }

        public void StartPreviewCamera(string deviceId, VideoCapabilities resolution)
        {
            DataProviderManager.Instance.StartCamera(deviceId, resolution, "PreviewCamera");
        }

        public void StopPreviewCamera(string deviceId)
        {
            DataProviderManager.Instance.StopCamera(deviceId, "PreviewCamera");
        }

        public void StartPreviewLocalTerminal(string deviceId, VideoCapabilities resolution)
        {
            DataProviderManager.Instance.StartCamera(deviceId, resolution, "PreviewTerminal");
        }

        public void StopPreviewLocalTerminal(string deviceId)
        {
            DataProviderManager.Instance.StopCamera(deviceId, "PreviewTerminal");
        }

        /// <summary>
        /// Remote terminals use a player and local ones a capture device, but both feed the same
        /// "PreviewTerminal" event and pipe.
        /// </summary>
        public void StartPreviewRemoteTerminal(TerminalInfo info)
        {
            DataProviderManager.Instance.StartPlayer(info, "PreviewTerminal");
        }

        public void StopPreviewRemoteTerminal(string id)
        {
            DataProviderManager.Instance.StopPlayer(id, "PreviewTerminal");
        }

        private void OnPreviewCameraFrameReceived(object sender, VideoFrameData e)
        {
            // Only the raw frame bytes are forwarded to the pipe.
            PipeServerManager.Instance.SendFrameData("PreviewCamera", e.Data);
        }

        private void OnPreviewTermianlFrameReceived(object sender, VideoFrameData e)
        {
            PipeServerManager.Instance.SendFrameData("PreviewTerminal", e.Data);
        }

        public void Dispose()
        {
            // Removes the two handlers added in the constructor; the instance itself stays in
            // _instance.
            DataProviderManager.Instance.PreviewTerminalFrameReceived -= OnPreviewTermianlFrameReceived;
            DataProviderManager.Instance.PreviewCameraFrameReceived -= OnPreviewCameraFrameReceived;
        }
    }
}

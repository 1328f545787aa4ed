/*
 * Keeps one shared registry of running video sources, both cameras and network players, each
 * tagged with the consumer roles it currently feeds, such as "Camera", "Terminal" or
 * "PreviewTerminal". The camera and terminal start methods first detach the requested role from
 * whichever source holds it, and stop that source if the role was its last one. They then create
 * the source, or add the role to the one already stored under the same key. Stop methods remove a
 * role and tear the source down only when no roles remain. Each incoming frame carries its
 * source's role list and is raised again on one event per matching role, so one frame can reach
 * several listeners.
 */
using System;
using System.Collections.Concurrent;
using System.Drawing;
using Accord.Video.DirectShow;
using PushApp.Helpers;
using miviVel.Windows.Player;
using Alsaren.miviVel.Push.Configuration;

namespace PushApp.Managers {
    public class DataProviderManager {
        /// <summary>
        /// Keyed by camera device id, terminal id or a generated guest id; a source appears once
        /// however many roles use it.
        /// </summary>
        private ConcurrentDictionary<string, IDataProvider> _providers;
        /// <summary>
        /// Lazily created on first read of Instance; the private constructor makes Instance the
        /// only way to obtain a manager.
        /// </summary>
        private static DataProviderManager _instance;
        /// <summary>
        /// Key of the current guest player; it is empty until StartGuestPlayer runs and again after
        /// StopGuestPlayer finds the entry.
        /// </summary>
        private string _guestProvideId = string.Empty;

        public static DataProviderManager Instance {
            get { return _instance ?? (_instance = new DataProviderManager()); }
        }

        /// <summary>
        /// Each event is raised with the manager as sender, not the source provider; the routing
        /// handlers at the end of the class choose which events fire.
        /// </summary>
        public event EventHandler<VideoFrameData> CameraFrameReceived;

        public event EventHandler<VideoFrameData> TerminalFrameReceived;

        public event EventHandler<VideoFrameData> PreviewCameraFrameReceived;

        public event EventHandler<VideoFrameData> PreviewTerminalFrameReceived;

        public event EventHandler<VideoFrameData> GuestFrameReceived;


        private DataProviderManager() {
            _providers = new ConcurrentDictionary<string, IDataProvider>();
        }

        public void StartCamera(string deviceId, VideoCapabilities resolution, string type) {
            // Runs before the lookup so a role moves between devices: if "Camera" is on device A
            // and StartCamera(B, ..., "Camera") is called, A loses the role and is stopped if that
            // was its only one.
            ClearExistProvider(type);
            // The add path builds, starts and subscribes a new helper; the update path only
            // attaches the role to the helper already running, which keeps its original
            // resolution.
            _providers.AddOrUpdate(deviceId, k => {
                var captureHelper = new CameraCaptureHelper(k) {
                    ProviderTypes = { type }
                };
                captureHelper.Start(deviceId, resolution);
                captureHelper.VideoFrameReceived += OnCameraFrameReceived;
                PushLogger.WriteLineInfo("Start Camera Type: " + type);
                return captureHelper;
            }, (k, v) => {
                v.ProviderTypes.Add(type);
                PushLogger.WriteLineInfo("Camera Add Type: " + type);
                return v;
            });
        }

        public void StopCamera(string deviceId, string type) {
            if (_providers.TryGetValue(deviceId, out var provider)) {
                // Removing a role the provider does not hold leaves the count unchanged, so the
                // provider keeps running while other roles remain.
                provider.ProviderTypes.Remove(type);
                if (provider.ProviderTypes.Count == 0) {
                    // The source is unsubscribed and stopped only after its last role is gone; if
                    // the removal fails or the entry is not a camera, only a log line is written.
                    if (_providers.TryRemove(deviceId, out var data) && data is CameraCaptureHelper helper) {
                        helper.VideoFrameReceived -= OnCameraFrameReceived;
                        helper.Stop();
                        helper = null;
                        PushLogger.WriteLineInfo("Stop Camera Type: " + type);
                    }
                    else {
                        PushLogger.WriteLineInfo("Camera Remove Type: " + type);
                    }
                }
            }
        }

        public void StartPlayer(TerminalInfo info, string type) {
            // Invalid terminal info is logged and ignored without touching existing providers or
            // roles.
            if ((info == null) || (string.IsNullOrEmpty(info.Url))) {
                PushLogger.WriteLineError(string.Format("Terminal Info Error:{0}", info));
                return;
            }

            ClearExistProvider(type);
            // If this terminal held only this same role, ClearExistProvider has just disposed it,
            // so this branch builds a fresh player rather than reusing the old one.
            if (!_providers.ContainsKey(info.TerminalId)) {
                var player = new SmartPlayer(info);
                // The role is attached and playback started only if this call won the insert;
                // subscribing before Play lets frames emitted once playback begins reach
                // OnPlayerReceived.
                if (_providers.TryAdd(info.TerminalId, player)) {
                    player.ProviderTypes.Add(type);
                    player.VideoFrameReceived += OnPlayerReceived;
                    player.InitPlayer();
                    player.Play();

                    PushLogger.WriteLineInfo("Start Player Type: " + type);
                }
            }
            else {
                if (_providers.TryGetValue(info.TerminalId, out var provider)) {
                    // When a running player is reused, its current video size is copied into the
                    // caller's TerminalInfo, so the caller's object changes as a side effect.
                    if (provider is SmartPlayer smartPlayer) {                              //get con connect return video size
                        var resolution = smartPlayer.GetResolution();
                        info.TerminalWidth = resolution.Width;
                        info.TerminalHeight = resolution.Height;
                    }

                    provider.ProviderTypes.Add(type);
                    PushLogger.WriteLineInfo("Player Add Type: " + type);
                }
            }
        }

        public void StartGuestPlayer(GuestInfo guestInfo) {
            // Each call makes a new key and does not detach roles from other providers; the role
            // is always "GuestPullUrl", which OnPlayerReceived maps to GuestFrameReceived.
            _guestProvideId = Guid.NewGuid().ToString();

            var player = new SmartPlayer(guestInfo, _guestProvideId);
            if (_providers.TryAdd(_guestProvideId, player)) {
                player.ProviderTypes.Add("GuestPullUrl");
                player.VideoFrameReceived += OnPlayerReceived;
                player.InitPlayer();
                player.Play();

                PushLogger.WriteLineInfo("Start Guest Player.");
            }
        }

        public void StopGuestPlayer(string type) {
            if (_providers.TryGetValue(_guestProvideId, out var provider)) {
                provider.ProviderTypes.Remove(type);
                if (provider.ProviderTypes.Count == 0) {
                    if (_providers.TryRemove(_guestProvideId, out var data) && data is SmartPlayer player) {
                        player.VideoFrameReceived -= OnPlayerReceived;
                        // Before disposal, subscribers get one zero-filled frame at the guest size
                        // with 4 bytes per pixel; for 640 by 480 that is 1,228,800 bytes.
                        var buffer = new byte[player.GuestInfo.GuestWith * player.GuestInfo.GuestHeight * 4];
                        var frameData = new VideoFrameData(player.GuestInfo.GuestWith, player.GuestInfo.GuestHeight, buffer);
                        GuestFrameReceived?.Invoke(this, frameData);
                        player.Dispose();
                        player = null;
                        PushLogger.WriteLineInfo("Stop Player Type: " + type);
                    }
                    else {
                        PushLogger.WriteLineInfo("Player Remove Type: " + type);
                    }
                }

                // Cleared whenever the guest entry was found, even if other roles still keep that
                // player running.
                _guestProvideId = string.Empty;
            }
        }

        public void StopPlayer(string id, string type) {
            if (_providers.TryGetValue(id, out var provider)) {
                provider.ProviderTypes.Remove(type);
                if (provider.ProviderTypes.Count == 0) {
                    if (_providers.TryRemove(id, out var data) && data is SmartPlayer player) {
                        player.VideoFrameReceived -= OnPlayerReceived;
                        player.Dispose();
                        player = null;
                        PushLogger.WriteLineInfo("Stop Player Type: " + type);
                    }
                    else {
                        PushLogger.WriteLineInfo("Player Remove Type: " + type);
                    }
                }
            }
        }

        /// <summary>
        /// Blocks the caller for up to five tries and sleeps 3 seconds after each zero or negative
        /// size, so a player that never reports a size costs about 15 seconds before 0 by 0 is
        /// returned.
        /// </summary>
        public Size GetPlayerResolution(string id) {
            var num = 0;
            while (num < 5) {
                num++;
                // If the id is missing or is not a player, no sleep happens and the five tries
                // finish at once with 0 by 0.
                if (_providers.TryGetValue(id, out var provider)) {
                    if (provider is SmartPlayer player) {
                        var resolution = player.GetResolution();
                        if (resolution.Width > 0 && resolution.Height > 0) {
                            return resolution;
                        }
                        PushLogger.WriteLineInfo("Get Player Resolution Fail!");
                        System.Threading.Thread.Sleep(3000);                                            //If the connection fails, try again every 3 seconds, up to five times.
                    }
                }
            }
            return new Size(0, 0);
        }

        /// <summary>
        /// Keeps each role on one provider at a time: a provider whose only role is this one is
        /// removed and stopped, while a provider that shares it with other roles just loses it.
        /// </summary>
        private void ClearExistProvider(string type) {
            // ConcurrentDictionary.Values returns a snapshot, so removing entries inside the loop
            // does not disturb the enumeration.
            foreach (var provider in _providers.Values) {
                if (provider.ProviderTypes.Contains(type) && provider.ProviderTypes.Count == 1) {
                    if (_providers.TryRemove(provider.Key, out var result)) {
                        if (result is SmartPlayer player) {
                            player.VideoFrameReceived -= OnPlayerReceived;
                            player.Dispose();
                            player = null;
                            PushLogger.WriteLineInfo("Stop Player Type: " + type);
                        }
                        else if (result is CameraCaptureHelper camera) {
                            camera.VideoFrameReceived -= OnCameraFrameReceived;
                            camera.Stop();
                            camera = null;
                            PushLogger.WriteLineInfo("Stop Camera Type: " + type);
                        }
                    }
                }
                else if (provider.ProviderTypes.Contains(type) && provider.ProviderTypes.Count > 1) {
                    provider.ProviderTypes.Remove(type);
                    PushLogger.WriteLineInfo("Remove Provider Type: " + type);
                }
            }
        }

        /// <summary>
        /// A frame is raised once per matching role, so a player serving both terminal roles fires
        /// two events with the same data.
        /// </summary>
        private void OnPlayerReceived(object sender, CustomFrameData e) {

            if (e.Providers.Contains("Terminal")) {
                TerminalFrameReceived?.Invoke(this, e.FrameData);
            }

            if (e.Providers.Contains("PreviewTerminal")) {
                PreviewTerminalFrameReceived?.Invoke(this, e.FrameData);
            }

            if (e.Providers.Contains("GuestPullUrl")) {
                GuestFrameReceived?.Invoke(this, e.FrameData);
            }
        }

        /// <summary>
        /// Camera frames also cover the terminal roles, so a camera can stand in as the terminal
        /// source; the guest role is not routed from cameras.
        /// </summary>
        private void OnCameraFrameReceived(object sender, CustomFrameData e) {

            if (e.Providers.Contains("Camera")) {
                CameraFrameReceived?.Invoke(this, e.FrameData);
            }

            if (e.Providers.Contains("PreviewCamera")) {
                PreviewCameraFrameReceived?.Invoke(this, e.FrameData);
            }

            if (e.Providers.Contains("Terminal")) {
                TerminalFrameReceived?.Invoke(this, e.FrameData);
            }

            if (e.Providers.Contains("PreviewTerminal")) {
                PreviewTerminalFrameReceived?.Invoke(this, e.FrameData);
            }
        }
    }
}

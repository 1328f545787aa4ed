using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.Interfaces;
using DisplayPlugin.Common.Managers.Interfaces;
using DisplayPlugin.Managers.Interfaces;

namespace DisplayPlugin
{
    /// <summary>
    /// The host client's contract for a display plug-in: the host initializes it with its own
    /// managers, asks it for display panels and hands it the channels to show.
    /// </summary>
    public interface IClientDisplayPlugin
    {
        /// <summary>
        /// Whether the plug-in's panel is the one shown.
        /// </summary>
        bool Active { get; set; }

        /// <summary>
        /// The plug-in's name.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Hands the plug-in the host's settings and managers; called before any other member.
        /// </summary>
        void Initialize(IDisplayPluginSetting displayPluginSetting, IVidProxyChannelManager proxyChannelManager, IDisplayPluginLocalExamImageManager examImageManager, IVidLocalDataManager vidLocalDataManager);

        /// <summary>
        /// Creates the panel shown in the host page.
        /// </summary>
        object CreateDisplayPanel(IPage iPage, bool hasAIPermission, Action<string> action = null, int aiIndex = -1, string examDataId = "", List<bool> Permission = null);

        /// <summary>
        /// Creates the panel shown in the host page, without the AI permission.
        /// </summary>
        object CreateDisplayPanel(IPage iPage, List<bool> Permission = null, Action<string> action = null, int aiIndex = -1, string examDataId = "");

        /// <summary>
        /// Updates the last created panel.
        /// </summary>
        void UpdateDisplayPanel(Action<string> action = null, int aiIndex = -1, string examDataId = "", List<bool> permission = null);

        /// <summary>
        /// Shows the given channel.
        /// </summary>
        void CreateIVidDisplayChannel(IVidDisplayChannel middlewareVidDisplayChannel);

        /// <summary>
        /// Closes the channel shown.
        /// </summary>
        void CloseIVidDisplayChannel();

        /// <summary>
        /// Reports the download progress of the channel shown.
        /// </summary>
        void SetDownloadProgress(double progress);
    }
}

using System.Collections.Generic;

namespace Alsaren.miviVel.Common.Client.ViewModels
{
    /// <summary>
    /// The plug-ins the client shell has loaded (it adds them at start).
    /// </summary>
    public static class ClientPluginContainer
    {
        /// <summary>The loaded plug-ins.</summary>
        public static List<IClientPlugin> AvailablePlugins { get; } = new List<IClientPlugin>();
    }
}

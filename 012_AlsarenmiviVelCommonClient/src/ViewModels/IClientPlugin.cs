namespace Alsaren.miviVel.Common.Client.ViewModels
{
    /// <summary>
    /// A plug-in of the client: its kind and its view model.
    /// </summary>
    public interface IClientPlugin
    {
        /// <summary>The plug-in's kind.</summary>
        PluginType Type { get; }

        /// <summary>The plug-in's view model.</summary>
        object ViewModel { get; }
    }
}

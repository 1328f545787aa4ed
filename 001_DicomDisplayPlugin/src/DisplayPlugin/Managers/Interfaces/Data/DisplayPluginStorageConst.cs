namespace DisplayPlugin.Managers.Interfaces.Data
{
    /// <summary>
    /// Base of a plug-in's storage names.
    /// </summary>
    public class DisplayPluginStorageConst
    {
    }
}

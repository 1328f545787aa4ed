namespace DisplayPlugin
{
    /// <summary>
    /// Marks the panel a display plug-in hands to the host.
    /// </summary>
    public interface IClientDisplayPanel
    {
    }
}

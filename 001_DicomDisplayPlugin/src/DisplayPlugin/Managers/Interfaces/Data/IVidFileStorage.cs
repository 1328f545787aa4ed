namespace DisplayPlugin.Managers.Interfaces.Data
{
    /// <summary>
    /// A model kept in a file by the plug-in.
    /// </summary>
    public interface IVidFileStorage : IVidStorage
    {
    }
}

namespace DisplayPlugin.Managers.Interfaces.Data
{
    /// <summary>
    /// A model kept in the host's local database.
    /// </summary>
    public interface ILocalDbVIdStorage : IVidStorage
    {
    }
}

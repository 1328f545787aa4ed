namespace DisplayPlugin.Managers.Interfaces.Data
{
    /// <summary>
    /// A model the local data store keeps, by its id.
    /// </summary>
    public interface IVidStorage
    {
        /// <summary>The model's id.</summary>
        string Id { get; }
    }
}

namespace Alsaren.IUS.Common.Client
{
    /// <summary>
    /// Base of the app's managers: nothing to release unless a manager overrides Dispose.
    /// </summary>
    public abstract class ClientManager : IClientManager
    {
        /// <summary>
        /// Releases what the manager holds.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
}

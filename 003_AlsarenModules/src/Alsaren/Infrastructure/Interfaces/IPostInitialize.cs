namespace Alsaren.Infrastructure.Interfaces
{
    /// <summary>
    /// A service the host calls once, after every service is registered, to finish its start-up.
    /// </summary>
    public interface IPostInitialize
    {
        /// <summary>Called once every service is registered.</summary>
        void PostInitialize();
    }
}

namespace miviVel.Video.Management.Managers
{
    /// <summary>
    /// The program's service clients.
    /// </summary>
    public interface IClientServiceSet
    {
        /// <summary>The notification service.</summary>
        INotificationService Notification { get; }
    }
}

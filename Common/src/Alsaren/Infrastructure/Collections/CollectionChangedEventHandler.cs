namespace Alsaren.Infrastructure.Collections
{
    /// <summary>
    /// Handles a change of a <see cref="NotificationList{T}"/>.
    /// </summary>
    public delegate void CollectionChangedEventHandler<T>(object sender, CollectionChangedArgs<T> e);
}

using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Args;

namespace Alsaren.IUS.Common
{
    /// <summary>
    /// The client's name for <see cref="Alsaren.Infrastructure.Collections.NotificationList{T}"/>:
    /// the same list, reporting its changes as <see cref="CollectionChangedArgs{T}"/>.
    /// </summary>
    public class NotificationList<T> : Alsaren.Infrastructure.Collections.NotificationList<T>
    {
        /// <summary>An empty list.</summary>
        public NotificationList()
        {
        }

        /// <summary>An empty list whose changes go to <paramref name="handler"/>.</summary>
        public NotificationList(EventHandler<CollectionChangedArgs<T>> handler)
            : base(handler == null ? null : new Alsaren.Infrastructure.Collections.CollectionChangedEventHandler<T>(
                (s, e) => handler(s, new CollectionChangedArgs<T>(e.AddedItems, e.RemovedItems))))
        {
        }

        /// <summary>A list holding <paramref name="items"/>.</summary>
        public NotificationList(IEnumerable<T> items)
            : base(items)
        {
        }
    }
}

using System;
using System.Collections.Generic;

namespace Alsaren.Infrastructure.Collections
{
    /// <summary>
    /// An ordered list of named items: the order is kept, and an item is found by its name. Items
    /// may share a name (the features of an item measured again): the name finds the earliest added.
    /// </summary>
    public class NamedList<TKey, T> : NotificationList<T>, INamedList<TKey, T>
        where T : INamedObject<TKey>
    {
        private readonly Dictionary<TKey, T> _byName = new Dictionary<TKey, T>();

        /// <summary>An empty list.</summary>
        public NamedList()
        {
        }

        /// <summary>An empty list whose changes go to <paramref name="handler"/>.</summary>
        public NamedList(CollectionChangedEventHandler<T> handler, int capacity = 4)
            : base(handler, capacity)
        {
        }

        /// <summary>A list holding <paramref name="items"/> (none for null).</summary>
        public NamedList(IEnumerable<T> items)
            : this(items, null)
        {
        }

        /// <summary>A list holding <paramref name="items"/>, whose later changes go to <paramref name="handler"/>.</summary>
        public NamedList(IEnumerable<T> items, CollectionChangedEventHandler<T> handler)
            : base(items, handler)
        {
        }

        /// <summary>The item named <paramref name="key"/>, or the default.</summary>
        public T this[TKey key] => TryGetItem(key);

        /// <summary>True when an item is named <paramref name="key"/>.</summary>
        public bool ContainsKey(TKey key) => key != null && _byName.ContainsKey(key);

        /// <summary>Index of the item named <paramref name="key"/>, or -1.</summary>
        public int IndexOfKey(TKey key)
        {
            T item;
            return key != null && _byName.TryGetValue(key, out item) ? IndexOf(item) : -1;
        }

        /// <summary>The item named <paramref name="key"/>, or the default.</summary>
        public T TryGetItem(TKey key)
        {
            T item;
            return key != null && _byName.TryGetValue(key, out item) ? item : default(T);
        }

        /// <summary>The item named <paramref name="key"/> as <typeparamref name="T1"/>, or the default.</summary>
        public T1 GetItem<T1>(TKey key) where T1 : T
        {
            var item = TryGetItem(key);
            return item is T1 ? (T1)item : default(T1);
        }

        /// <summary>The item named <paramref name="key"/>, or the default.</summary>
        public T GetItem(TKey key) => TryGetItem(key);

        /// <summary>Refuses an item without a name.</summary>
        protected override void CheckAdd(T item)
        {
            if (item == null || item.Name == null)
            {
                throw new ArgumentNullException(nameof(item));
            }
            if (!_byName.ContainsKey(item.Name))
            {
                _byName.Add(item.Name, item);
            }
        }

        /// <summary>Hands the name of a removed item on to the next item of that name, if any.</summary>
        protected override void OnItemRemoved(T item)
        {
            T named;
            if (item != null && item.Name != null && _byName.TryGetValue(item.Name, out named) && ReferenceEquals(named, item))
            {
                _byName.Remove(item.Name);
                var next = FindAll(other => !ReferenceEquals(other, item) && Equals(other.Name, item.Name));
                if (next.Count > 0)
                {
                    _byName.Add(item.Name, next[0]);
                }
            }
        }
    }

    /// <summary>
    /// An ordered list of items named by strings.
    /// </summary>
    public class NamedList<T> : NamedList<string, T>, INamedList<T>
        where T : INamedObject<string>
    {
        /// <summary>An empty list.</summary>
        public NamedList()
        {
        }

        /// <summary>An empty list with room for <paramref name="capacity"/> items.</summary>
        public NamedList(int capacity)
            : base(null, capacity)
        {
        }

        /// <summary>An empty list whose changes go to <paramref name="handler"/>.</summary>
        public NamedList(CollectionChangedEventHandler<T> handler, int capacity = 4)
            : base(handler, capacity)
        {
        }

        /// <summary>A list holding <paramref name="items"/> (none for null).</summary>
        public NamedList(IEnumerable<T> items)
            : base(items, null)
        {
        }

        /// <summary>A list holding <paramref name="items"/>, whose later changes go to <paramref name="handler"/>.</summary>
        public NamedList(IEnumerable<T> items, CollectionChangedEventHandler<T> handler)
            : base(items, handler)
        {
        }
    }
}

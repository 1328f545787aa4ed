using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Alsaren.Infrastructure.Collections
{
    /// <summary>
    /// An ordered list that raises <see cref="CollectionChanged"/> with the added and removed items
    /// after every change; while a lock from <see cref="LockOnCollectionChanged"/> is held, the
    /// changes are gathered and raised as one when the last lock is released.
    /// </summary>
    public class NotificationList<T> : IList<T>, IReadableList<T>
    {
        private readonly List<T> _items;
        private int _lockCount;
        private readonly List<T> _heldAdded = new List<T>();
        private readonly List<T> _heldRemoved = new List<T>();

        /// <summary>Raised after each change.</summary>
        public event CollectionChangedEventHandler<T> CollectionChanged;

        /// <summary>An empty list.</summary>
        public NotificationList()
            : this(null, 4)
        {
        }

        /// <summary>An empty list with room for <paramref name="capacity"/> items.</summary>
        public NotificationList(int capacity)
            : this(null, capacity)
        {
        }

        /// <summary>An empty list whose changes go to <paramref name="handler"/>.</summary>
        public NotificationList(CollectionChangedEventHandler<T> handler, int capacity = 4)
        {
            _items = new List<T>(Math.Max(capacity, 0));
            if (handler != null)
            {
                CollectionChanged += handler;
            }
        }

        /// <summary>A list holding <paramref name="items"/> (none for null).</summary>
        public NotificationList(IEnumerable<T> items)
            : this(items, null)
        {
        }

        /// <summary>A list holding <paramref name="items"/> (each let in by <see cref="CheckAdd"/>), whose later changes go to <paramref name="handler"/>.</summary>
        public NotificationList(IEnumerable<T> items, CollectionChangedEventHandler<T> handler)
            : this(null, 4)
        {
            if (items != null)
            {
                AddRange(items);
            }
            if (handler != null)
            {
                CollectionChanged += handler;
            }
        }

        /// <summary>Number of items.</summary>
        public int Count => _items.Count;

        /// <summary>True when the list holds no item.</summary>
        public bool IsEmpty => _items.Count == 0;

        /// <summary>Always false.</summary>
        public bool IsReadOnly => false;

        /// <summary>Gets or replaces the item at <paramref name="index"/>.</summary>
        public T this[int index]
        {
            get { return _items[index]; }
            set
            {
                var old = _items[index];
                OnItemRemoved(old);
                CheckAdd(value);
                _items[index] = value;
                OnCollectionChanged(new[] { value }, new[] { old });
            }
        }

        /// <summary>
        /// Holds back change events until the returned object is disposed; the last release raises
        /// what was held as one change.
        /// </summary>
        public IDisposable LockOnCollectionChanged()
        {
            _lockCount++;
            return new Unlocker(() =>
            {
                if (--_lockCount == 0 && (_heldAdded.Count > 0 || _heldRemoved.Count > 0))
                {
                    var args = new CollectionChangedArgs<T>(_heldRemoved, _heldAdded);
                    _heldAdded.Clear();
                    _heldRemoved.Clear();
                    CollectionChanged?.Invoke(this, args);
                }
            });
        }

        /// <summary>Adds an item at the end.</summary>
        public virtual void Add(T item)
        {
            Insert(_items.Count, item);
        }

        /// <summary>Adds items at the end, raising one change.</summary>
        public virtual void AddRange(IEnumerable<T> items)
        {
            var added = items.ToList();
            foreach (var item in added)
            {
                CheckAdd(item);
            }
            _items.AddRange(added);
            OnCollectionChanged(added, null);
        }

        /// <summary>Inserts an item at <paramref name="index"/>.</summary>
        public virtual void Insert(int index, T item)
        {
            CheckAdd(item);
            _items.Insert(index, item);
            OnCollectionChanged(new[] { item }, null);
        }

        /// <summary>Removes an item; false when it was not there.</summary>
        public virtual bool Remove(T item)
        {
            var index = _items.IndexOf(item);
            if (index < 0)
            {
                return false;
            }
            RemoveAt(index);
            return true;
        }

        /// <summary>Removes the item at <paramref name="index"/>.</summary>
        public virtual void RemoveAt(int index)
        {
            var item = _items[index];
            _items.RemoveAt(index);
            OnItemRemoved(item);
            OnCollectionChanged(null, new[] { item });
        }

        /// <summary>Removes every item.</summary>
        public virtual void Clear()
        {
            var removed = _items.ToList();
            _items.Clear();
            removed.ForEach(OnItemRemoved);
            OnCollectionChanged(null, removed);
        }

        /// <summary>True when the list holds <paramref name="item"/>.</summary>
        public bool Contains(T item) => _items.Contains(item);

        /// <summary>Index of <paramref name="item"/>, or -1.</summary>
        public int IndexOf(T item) => _items.IndexOf(item);

        /// <summary>Every item that matches.</summary>
        public List<T> FindAll(Predicate<T> match) => _items.FindAll(match);

        /// <summary>Runs <paramref name="action"/> on each item in order.</summary>
        public void ForEach(Action<T> action) => _items.ForEach(action);

        /// <summary>Copies the items into <paramref name="array"/>.</summary>
        public void CopyTo(T[] array, int arrayIndex) => _items.CopyTo(array, arrayIndex);

        /// <summary>Enumerates the items in order.</summary>
        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>Called before an item goes in; a subclass may refuse it by throwing.</summary>
        protected virtual void CheckAdd(T item)
        {
        }

        /// <summary>Called after an item went out.</summary>
        protected virtual void OnItemRemoved(T item)
        {
        }

        /// <summary>Raises <see cref="CollectionChanged"/>, or holds the change while locked (an item added and removed again under the lock is not reported).</summary>
        protected virtual void OnCollectionChanged(IEnumerable<T> added, IEnumerable<T> removed)
        {
            if (_lockCount > 0)
            {
                foreach (var item in removed ?? Enumerable.Empty<T>())
                {
                    if (!_heldAdded.Remove(item))
                    {
                        _heldRemoved.Add(item);
                    }
                }
                _heldAdded.AddRange(added ?? Enumerable.Empty<T>());
                return;
            }
            CollectionChanged?.Invoke(this, new CollectionChangedArgs<T>(removed, added));
        }

        private sealed class Unlocker : IDisposable
        {
            private Action _release;

            public Unlocker(Action release)
            {
                _release = release;
            }

            public void Dispose()
            {
                _release?.Invoke();
                _release = null;
            }
        }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Alsaren.Infrastructure.Collections
{
    /// <summary>
    /// A dictionary that keeps the order of its keys and raises <see cref="DictionaryChanged"/>
    /// after each change.
    /// </summary>
    public class NotifyDictionary<TKey, T> : IReadableDictionary<TKey, T>
    {
        private readonly Dictionary<TKey, T> _items = new Dictionary<TKey, T>();
        private readonly List<TKey> _keys = new List<TKey>();

        /// <summary>Raised after each change.</summary>
        public event EventHandler<DictionaryChangedArgs<TKey, T>> DictionaryChanged;

        /// <summary>An empty dictionary whose changes go to <paramref name="handler"/>.</summary>
        public NotifyDictionary(EventHandler<DictionaryChangedArgs<TKey, T>> handler = null)
        {
            if (handler != null)
            {
                DictionaryChanged += handler;
            }
        }

        /// <summary>Number of entries.</summary>
        public int Count => _keys.Count;

        /// <summary>The keys, in the order they came.</summary>
        public IEnumerable<TKey> Keys => _keys.ToArray();

        /// <summary>The values, in the order of their keys.</summary>
        public IEnumerable<T> Values => _keys.Select(k => _items[k]).ToArray();

        /// <summary>Gets the value under <paramref name="key"/> (default when absent), or sets it.</summary>
        public T this[TKey key]
        {
            get { return TryGetItem(key); }
            set
            {
                T old;
                if (_items.TryGetValue(key, out old))
                {
                    _items[key] = value;
                    Raise(new DictionaryChangedItem<TKey, T>(key, ValueChangedAction.Replace, old, value));
                }
                else
                {
                    _items.Add(key, value);
                    _keys.Add(key);
                    Raise(new DictionaryChangedItem<TKey, T>(key, ValueChangedAction.Add, default(T), value));
                }
            }
        }

        /// <summary>Adds or replaces the value under <paramref name="key"/>.</summary>
        public void Add(TKey key, T value)
        {
            this[key] = value;
        }

        /// <summary>Removes <paramref name="key"/>; false when absent.</summary>
        public bool Remove(TKey key)
        {
            T old;
            if (key == null || !_items.TryGetValue(key, out old))
            {
                return false;
            }
            _items.Remove(key);
            _keys.Remove(key);
            Raise(new DictionaryChangedItem<TKey, T>(key, ValueChangedAction.Remove, old, default(T)));
            return true;
        }

        /// <summary>Removes every entry.</summary>
        public void Clear()
        {
            var removed = _keys.Select(k => new DictionaryChangedItem<TKey, T>(k, ValueChangedAction.Remove, _items[k], default(T))).ToList();
            _items.Clear();
            _keys.Clear();
            if (removed.Count > 0)
            {
                Raise(removed.ToArray());
            }
        }

        /// <summary>True when <paramref name="key"/> is present.</summary>
        public bool ContainsKey(TKey key) => key != null && _items.ContainsKey(key);

        /// <summary>True when <paramref name="item"/> is one of the values.</summary>
        public bool Contains(T item) => _items.ContainsValue(item);

        /// <summary>Gets the value under <paramref name="key"/>.</summary>
        public bool TryGetValue(TKey key, out T value)
        {
            value = default(T);
            return key != null && _items.TryGetValue(key, out value);
        }

        /// <summary>The value under <paramref name="key"/>, or the default.</summary>
        public T TryGetItem(TKey key)
        {
            T value;
            TryGetValue(key, out value);
            return value;
        }

        /// <summary>Enumerates the key/value pairs in key order.</summary>
        public IEnumerator<KeyValuePair<TKey, T>> GetEnumerator() => _keys.Select(k => new KeyValuePair<TKey, T>(k, _items[k])).ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private void Raise(params DictionaryChangedItem<TKey, T>[] items)
        {
            DictionaryChanged?.Invoke(this, new DictionaryChangedArgs<TKey, T>(items));
        }
    }

    /// <summary>
    /// A dictionary keyed by the names of its values.
    /// </summary>
    public class NotifyDictionary<T> : NotifyDictionary<string, T>, IReadableDictionary<T>
        where T : INamedObject<string>
    {
        /// <summary>An empty dictionary whose changes go to <paramref name="handler"/>.</summary>
        public NotifyDictionary(EventHandler<DictionaryChangedArgs<string, T>> handler = null)
            : base(handler)
        {
        }

        /// <summary>Adds or replaces <paramref name="value"/> under its name.</summary>
        public void Add(T value)
        {
            this[value.Name] = value;
        }

        /// <summary>Removes <paramref name="value"/>; false when it is not the value under its name.</summary>
        public bool Remove(T value)
        {
            return value != null && Contains(value) && Remove(value.Name);
        }
    }
}

using System.Collections.Generic;

namespace Alsaren.Infrastructure.Collections
{
    /// <summary>
    /// A dictionary that callers may read but not change; enumerating it gives its key/value pairs in order.
    /// </summary>
    public interface IReadableDictionary<TKey, T> : IEnumerable<KeyValuePair<TKey, T>>
    {
        /// <summary>Number of entries.</summary>
        int Count { get; }

        /// <summary>The keys.</summary>
        IEnumerable<TKey> Keys { get; }

        /// <summary>The values.</summary>
        IEnumerable<T> Values { get; }

        /// <summary>The value under <paramref name="key"/>, or the default.</summary>
        T this[TKey key] { get; }

        /// <summary>True when <paramref name="key"/> is present.</summary>
        bool ContainsKey(TKey key);

        /// <summary>True when <paramref name="item"/> is one of the values.</summary>
        bool Contains(T item);

        /// <summary>Gets the value under <paramref name="key"/>.</summary>
        bool TryGetValue(TKey key, out T value);

        /// <summary>The value under <paramref name="key"/>, or the default.</summary>
        T TryGetItem(TKey key);
    }

    /// <summary>
    /// A readable dictionary keyed by strings.
    /// </summary>
    public interface IReadableDictionary<T> : IReadableDictionary<string, T>
    {
    }
}

using System;

namespace Alsaren.Infrastructure.Collections
{
    /// <summary>
    /// An ordered list whose items are also found by their name.
    /// </summary>
    public interface INamedList<TKey, T> : IReadableList<T>
    {
        /// <summary>The item named <paramref name="key"/>.</summary>
        T this[TKey key] { get; }

        /// <summary>True when an item is named <paramref name="key"/>.</summary>
        bool ContainsKey(TKey key);

        /// <summary>Index of the item named <paramref name="key"/>, or -1.</summary>
        int IndexOfKey(TKey key);

        /// <summary>The item named <paramref name="key"/>, or the default.</summary>
        T TryGetItem(TKey key);

        /// <summary>The item named <paramref name="key"/> as <typeparamref name="T1"/>, or the default.</summary>
        T1 GetItem<T1>(TKey key) where T1 : T;

        /// <summary>The item named <paramref name="key"/>, or the default.</summary>
        T GetItem(TKey key);

        /// <summary>Holds back change events until the returned object is disposed.</summary>
        IDisposable LockOnCollectionChanged();
    }

    /// <summary>
    /// A list of items named by strings.
    /// </summary>
    public interface INamedList<T> : INamedList<string, T>
    {
    }
}

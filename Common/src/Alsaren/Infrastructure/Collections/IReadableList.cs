using System.Collections.Generic;

namespace Alsaren.Infrastructure.Collections
{
    /// <summary>
    /// An ordered list that callers may read but not change.
    /// </summary>
    public interface IReadableList<T> : IEnumerable<T>
    {
        /// <summary>Number of items.</summary>
        int Count { get; }

        /// <summary>The item at <paramref name="index"/>.</summary>
        T this[int index] { get; }

        /// <summary>True when the list holds no item.</summary>
        bool IsEmpty { get; }

        /// <summary>True when the list holds <paramref name="item"/>.</summary>
        bool Contains(T item);

        /// <summary>Index of <paramref name="item"/>, or -1.</summary>
        int IndexOf(T item);
    }
}

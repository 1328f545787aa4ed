using System;

namespace Alsaren.IUS.Common.Utilities
{
    /// <summary>
    /// Makes new unique ids.
    /// </summary>
    public static class IdHelper
    {
        /// <summary>
        /// A new id: a 32-digit hex string for string, a Guid for Guid.
        /// </summary>
        public static T Generate<T>()
        {
            var id = Guid.NewGuid();
            return typeof(T) == typeof(Guid) ? (T)(object)id : (T)(object)id.ToString("N");
        }
    }
}

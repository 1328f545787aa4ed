using System;
using System.Collections.Generic;

namespace Alsaren.IUS.Common.Utilities
{
    /// <summary>
    /// Makes new unique ids.
    /// </summary>
    public static class IdHelper
    {
        /// <summary>A new unique id (a 32-digit hex string).</summary>
        public static T Generate<T>()
        {
            return (T)(object)Guid.NewGuid().ToString("N");
        }
    }
}

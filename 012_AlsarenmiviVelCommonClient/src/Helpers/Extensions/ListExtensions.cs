using System.Collections.Generic;
using System.Linq;

namespace Alsaren.miviVel.Common.Client.Helpers.Extensions
{
    /// <summary>
    /// Averages over measured values.
    /// </summary>
    public static class ListExtensions
    {
        /// <summary>
        /// The mean of the values once the <paramref name="dropCount"/> highest and lowest are left
        /// out; -1 when no value is left.
        /// </summary>
        public static float AvageQuality(this List<float> values, int dropCount)
        {
            var kept = values.OrderBy(v => v).Skip(dropCount).Take(values.Count - 2 * dropCount).ToList();
            return kept.Count == 0 ? -1 : kept.Average();
        }
    }
}

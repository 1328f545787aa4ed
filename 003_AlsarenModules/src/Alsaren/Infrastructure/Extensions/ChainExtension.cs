using System;

namespace Alsaren.Infrastructure.Extensions
{
    /// <summary>
    /// Lets a call be made on a value inside an expression.
    /// </summary>
    public static class ChainExtension
    {
        /// <summary>Calls <paramref name="action"/> on <paramref name="value"/> and gives the value back.</summary>
        public static T Chain<T>(this T value, Action<T> action)
        {
            action(value);
            return value;
        }
    }
}

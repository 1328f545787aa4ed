namespace Alsaren.miviVel.Protocol.Infrastructures
{
    /// <summary>
    /// Display helpers for <see cref="CurrencyType"/>.
    /// </summary>
    public static class CurrencyTypeExtension
    {
        /// <summary>
        /// The symbol shown before a price: ¥ for RMB, $ for USD.
        /// </summary>
        public static string GetCurrencySymbol(this CurrencyType currencyType)
        {
            return currencyType == CurrencyType.USD ? "$" : "¥";
        }
    }
}

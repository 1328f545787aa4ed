namespace Alsaren.miviVel.Protocol.Infrastructures
{
    /// <summary>
    /// The currency of a video's price.
    /// </summary>
    public enum CurrencyType
    {
        /// <summary>Renminbi.</summary>
        RMB,
        /// <summary>US dollar.</summary>
        USD
    }
}

namespace Alsaren.miviVel.Protocol.Infrastructures.OrderForms
{
    /// <summary>
    /// Whether a video is free or has a price.
    /// </summary>
    public enum CurrencyTypeWithFreeTag
    {
        /// <summary>Free.</summary>
        Free,
        /// <summary>Has a price.</summary>
        NotFree
    }
}

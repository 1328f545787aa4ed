namespace Alsaren.Infrastructure.Enums
{
    /// <summary>
    /// How repeated measurements of one item are combined into its reported value.
    /// </summary>
    public enum StatisticEnum
    {
        /// <summary>The mean of the measurements.</summary>
        Average,

        /// <summary>Same as Average.</summary>
        Avg = Average,

        /// <summary>The largest.</summary>
        Max,

        /// <summary>The smallest.</summary>
        Min,

        /// <summary>The first taken.</summary>
        First,

        /// <summary>The last taken.</summary>
        Last,
    }
}

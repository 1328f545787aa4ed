namespace Alsaren.Models.Adorners.DopplerTraces
{
    /// <summary>
    /// How a Doppler spectrum envelope is traced.
    /// </summary>
    public enum ASEType
    {
        /// <summary>None</summary>
        None,

        /// <summary>Manual</summary>
        Manual,

        /// <summary>SemiManual</summary>
        SemiManual,

        /// <summary>SemiIntegral</summary>
        SemiIntegral,

        /// <summary>Max</summary>
        Max,

        /// <summary>Mean</summary>
        Mean,

        /// <summary>Min</summary>
        Min,

        /// <summary>Inner</summary>
        Inner,

        /// <summary>Outer</summary>
        Outer,
    }
}

namespace Alsaren.Models.Adorners.DopplerTraces
{
    /// <summary>
    /// Which side of the baseline a Doppler trace follows.
    /// </summary>
    public enum ASEOrientation
    {
        /// <summary>Positive</summary>
        Positive,

        /// <summary>Negative</summary>
        Negative,

        /// <summary>Both</summary>
        Both,
    }
}

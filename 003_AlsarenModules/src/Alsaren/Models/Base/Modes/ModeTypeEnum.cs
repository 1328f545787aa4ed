namespace Alsaren.Models.Base.Modes
{
    /// <summary>
    /// Imaging modes.
    /// </summary>
    public enum ModeTypeEnum
    {
        /// <summary>B</summary>
        B,

        /// <summary>BM</summary>
        BM,

        /// <summary>M</summary>
        M,

        /// <summary>D</summary>
        D,

        /// <summary>PW</summary>
        PW,

        /// <summary>DopplerTime</summary>
        DopplerTime,

        /// <summary>U</summary>
        U,
    }
}

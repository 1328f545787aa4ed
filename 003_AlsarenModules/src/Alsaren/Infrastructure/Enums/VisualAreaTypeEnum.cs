namespace Alsaren.Infrastructure.Enums
{
    /// <summary>
    /// The kind of a visual area of the scan screen.
    /// </summary>
    public enum VisualAreaTypeEnum
    {
        /// <summary>B</summary>
        B,

        /// <summary>M</summary>
        M,

        /// <summary>D</summary>
        D,

        /// <summary>ECG</summary>
        ECG,

        /// <summary>TopBar</summary>
        TopBar,
    }
}

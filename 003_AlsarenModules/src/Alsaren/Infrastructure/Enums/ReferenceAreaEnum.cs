namespace Alsaren.Infrastructure.Enums
{
    /// <summary>
    /// The screen regions that show an image.
    /// </summary>
    public enum ReferenceAreaEnum
    {
        /// <summary>The whole screen.</summary>
        Full,

        /// <summary>The left half.</summary>
        Left,

        /// <summary>The right half.</summary>
        Right,

        /// <summary>The upper left quarter.</summary>
        LeftTop,

        /// <summary>The upper right quarter.</summary>
        RightTop,

        /// <summary>The lower left quarter.</summary>
        LeftBottom,

        /// <summary>The lower right quarter.</summary>
        RightBottom,
    }
}

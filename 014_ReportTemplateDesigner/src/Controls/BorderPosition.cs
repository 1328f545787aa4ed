namespace ReportTemplateDesigner.Controls
{
    /// <summary>
    /// Which side of a cell a border setting applies to.
    /// </summary>
    public enum BorderPosition
    {
        /// <summary>The left border.</summary>
        Left,

        /// <summary>The top border.</summary>
        Top,

        /// <summary>The right border.</summary>
        Right,

        /// <summary>The bottom border.</summary>
        Bottom,

        /// <summary>The inner vertical borders.</summary>
        Vertical,

        /// <summary>The inner horizontal borders.</summary>
        Horizontal
    }
}

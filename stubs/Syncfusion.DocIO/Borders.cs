// Stand-in for Syncfusion DocIO (paid; never the real package): only what the report generator
// calls. The document is kept as a tree of entities and written as .docx through DocumentFormat.OpenXml.
using System.Drawing;

namespace Syncfusion.DocIO.DLS
{
    /// <summary>
    /// The four borders of a table or cell; the setters apply to all four.
    /// </summary>
    public class Borders
    {
        internal Borders(BorderStyle style)
        {
            Left = new Border { BorderType = style };
            Top = new Border { BorderType = style };
            Right = new Border { BorderType = style };
            Bottom = new Border { BorderType = style };
        }

        /// <summary>
        /// Left border.
        /// </summary>
        public Border Left { get; }

        /// <summary>
        /// Top border.
        /// </summary>
        public Border Top { get; }

        /// <summary>
        /// Right border.
        /// </summary>
        public Border Right { get; }

        /// <summary>
        /// Bottom border.
        /// </summary>
        public Border Bottom { get; }

        /// <summary>
        /// Sets the style of all four.
        /// </summary>
        public BorderStyle BorderType
        {
            set => Left.BorderType = Top.BorderType = Right.BorderType = Bottom.BorderType = value;
        }

        /// <summary>
        /// Sets the width of all four.
        /// </summary>
        public float LineWidth
        {
            set => Left.LineWidth = Top.LineWidth = Right.LineWidth = Bottom.LineWidth = value;
        }

        /// <summary>
        /// Sets the colour of all four.
        /// </summary>
        public Color Color
        {
            set => Left.Color = Top.Color = Right.Color = Bottom.Color = value;
        }
    }
}

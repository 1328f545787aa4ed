using System.Collections.Generic;
using Alsaren.miviVel.Report.Models;

namespace Alsaren.miviVel.Report.Interfaces
{
    /// <summary>
    /// An inline element written as text, with its font and the width it is padded to.
    /// </summary>
    public interface ITextElement : IElement
    {
        /// <summary>
        /// Font family name.
        /// </summary>
        string FontName { get; set; }

        /// <summary>
        /// Font size in points.
        /// </summary>
        double FontSize { get; set; }

        /// <summary>
        /// Styles switched on.
        /// </summary>
        List<RTFontStyle> FontStyles { get; set; }

        /// <summary>
        /// Text colour.
        /// </summary>
        RTColor FontColor { get; set; }

        /// <summary>
        /// Number of characters the value is padded to when LineWidth is not set.
        /// </summary>
        int LineLength { get; set; }

        /// <summary>
        /// Width in points the value is padded to; wins over LineLength when positive.
        /// </summary>
        double LineWidth { get; set; }
    }
}

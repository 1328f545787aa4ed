using Alsaren.miviVel.Report.Interfaces;
using Alsaren.miviVel.Report.Models;

namespace Alsaren.miviVel.ReportTemplate.ViewModel.Interfaces
{
    /// <summary>
    /// The view model of a text element, with its font.
    /// </summary>
    public interface ITextViewModel : IElementViewModel
    {
        /// <summary>
        /// The font family name.
        /// </summary>
        string FontName { get; set; }

        /// <summary>
        /// The font size in points.
        /// </summary>
        double FontSize { get; set; }

        /// <summary>
        /// The text colour.
        /// </summary>
        RTColor FontColor { get; set; }

        /// <summary>
        /// Whether the text is bold.
        /// </summary>
        bool IsBold { get; set; }

        /// <summary>
        /// Whether the text is italic.
        /// </summary>
        bool IsItalic { get; set; }

        /// <summary>
        /// Whether the text is underlined.
        /// </summary>
        bool IsUnderline { get; set; }
    }
}

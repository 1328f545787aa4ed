/*
 * Every property reads straight from the wrapped TextElement, and every setter routes its write
 * through Change. The bold, italic and underline flags are not stored as fields; each one is true
 * exactly when its RTFontStyle is in the FontStyles collection. Turning a flag on or off adds or
 * removes that style.
 */
using Alsaren.miviVel.Report.Interfaces;
using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.Interfaces;

namespace Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels
{
    /// <summary>
    /// Base of the view models of text elements: font name, size, styles and colour.
    /// </summary>
    public abstract class TextViewModel : ReportElementViewModel, ITextViewModel
    {
        /// <summary>
        /// Wraps the text element.
        /// </summary>
        protected TextViewModel(TextElement element, IElementViewModel parent) : base(element, parent)
        {
        }

        /// <summary>
        /// The text element.
        /// </summary>
        public TextElement TextElement => (TextElement)Element;

        /// <inheritdoc />
        public string FontName
        {
            get => TextElement.FontName;
            set => Change(() => TextElement.FontName = value);
        }

        /// <inheritdoc />
        public double FontSize
        {
            get => TextElement.FontSize;
            set => Change(() => TextElement.FontSize = value);
        }

        /// <summary>
        /// The text colour.
        /// </summary>
        public RTColor FontColor
        {
            get => TextElement.FontColor;
            set => Change(() => TextElement.FontColor = value);
        }

        /// <inheritdoc />
        public bool IsBold
        {
            get => TextElement.FontStyles.Contains(RTFontStyle.Bold);
            set => SetStyle(RTFontStyle.Bold, value);
        }

        /// <inheritdoc />
        public bool IsItalic
        {
            get => TextElement.FontStyles.Contains(RTFontStyle.Italic);
            set => SetStyle(RTFontStyle.Italic, value);
        }

        /// <inheritdoc />
        public bool IsUnderline
        {
            get => TextElement.FontStyles.Contains(RTFontStyle.Underline);
            set => SetStyle(RTFontStyle.Underline, value);
        }

        private void SetStyle(RTFontStyle style, bool on, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // If the collection already matches the request, nothing is called. For example,
            // setting IsBold to true when Bold is already present returns here without calling
            // Change.
            if (TextElement.FontStyles.Contains(style) == on)
            {
                return;
            }
            // The add or remove runs inside Change together with propertyName. Through
            // CallerMemberName, that name is IsBold, IsItalic or IsUnderline when the call comes
            // from those setters.
            Change(() =>
            {
                if (on)
                {
                    TextElement.FontStyles.Add(style);
                }
                else
                {
                    TextElement.FontStyles.Remove(style);
                }
            }, propertyName);
        }
    }
}

/*
 * A TextBox for annotation text whose IsEditing flag switches it between a see-through display
 * mode and an editing mode. The editing mode has a dark background and a yellow caret. Losing
 * focus always sets IsEditing back to false. The width follows the measured text: it grows past
 * MinWidth as text lengthens and returns to MinWidth when the text is empty.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DicomDisplayPlugin.View.DicomDisplayer.Controls
{
    /// <summary>
    /// AnnotationInputBox
    /// </summary>
    public class AnnotationInputBox : TextBox
    {
        #region dependency property
        /// <summary>
        /// IsEditingProperty
        /// </summary>
        public static readonly DependencyProperty IsEditingProperty = DependencyProperty.Register(
          "IsEditing", typeof(bool), typeof(AnnotationInputBox), new FrameworkPropertyMetadata(false, OnIsEditingPropertyChanged));
        #endregion

        #region Properties

        /// <summary>
        /// IsEditingProperty
        /// </summary>
        public bool IsEditing
        {
            get { return (bool)GetValue(IsEditingProperty); }
            set { SetValue(IsEditingProperty, value); }
        }


        #endregion

        #region Overrides


        /// <summary>
        /// OnLostFocus
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            // Leaving the box always ends editing, which triggers the callback below and makes the
            // box see-through again.
            IsEditing = false;
        }

        #endregion

        #region hidden functions

        private static void OnIsEditingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is AnnotationInputBox element)
            {
                if ((bool)e.NewValue == false)
                {
                    // With a transparent caret and background, the box looks like plain text laid
                    // over the image.
                    element.CaretBrush = Brushes.Transparent;
                    element.Background = Brushes.Transparent;
                }
                else
                {
                    // The box takes focus first so the caret placed next is shown in the focused
                    // box.
                    element.Focus();
                    if (element.Text.Length > 0)
                    {
                        // A zero-length selection at Text.Length puts the caret after the last
                        // character without selecting anything.
                        element.Select(element.Text.Length, 0);
                    }

                    element.Background = Brushes.DarkGray;
                    element.CaretBrush = Brushes.Yellow;
                }
            }
        }

        #endregion


        /// <summary>
        /// OnTextChanged
        /// </summary>
        /// <param name="e"></param>
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (!string.IsNullOrEmpty(Text))
            {
                double width = MeasureTextWidth(Text) + 3;

                // The width is only set when the measured width is above MinWidth. After deleting
                // characters, the box keeps its last larger width until the text is emptied.
                if (width > this.MinWidth)
                {
                    this.Width = width;
                }
            }

            else
            {
                // Empty or null text resets the width to MinWidth.
                this.Width = this.MinWidth;
            }
        }

        private double MeasureTextWidth(string text)
        {
            // The text is measured with the box's own font family, style, weight, stretch and
            // size, so the width matches what is shown.
            FormattedText ft = new FormattedText(
                text,
                CultureInfo.InvariantCulture,
                FlowDirection.LeftToRight,
                new Typeface(
                    this.FontFamily,
                    this.FontStyle,
                    this.FontWeight,
                    this.FontStretch),
                    this.FontSize,
                    this.Foreground);
            // Trailing spaces are counted, so typing a space at the end widens the box.
            return ft.WidthIncludingTrailingWhitespace;
        }
    }
}

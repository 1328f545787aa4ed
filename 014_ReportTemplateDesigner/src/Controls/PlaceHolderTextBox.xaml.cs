/*
 * A TextBox that turns a PlaceHolderText string into a Brush stored in PlaceHolder. Setting the
 * text triggers a callback that builds a gray, left-aligned, vertically centred VisualBrush around
 * a TextBlock carrying that text. The control's font size is copied into the brush at the moment
 * the text is set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ReportTemplateDesigner.Controls
{
    /// <summary>
    /// 带占位提示文字的文本框
    /// https://www.codeproject.com/Questions/1015407/WPF-TextBox-with-placeholder
    /// </summary>
    public class PlaceHolderTextBox : TextBox
    {
        #region DependencyProperty 

        /// <summary>
        /// Typed as Brush, not string. It holds the brush produced from PlaceHolderText, though it
        /// can also be assigned directly.
        /// </summary>
        public static readonly DependencyProperty PlaceHolderProperty =
            DependencyProperty.Register("PlaceHolder", typeof(Brush),
              typeof(PlaceHolderTextBox), new PropertyMetadata(null));

        /// <summary>
        /// Plain wrapper around the dependency property. Values set through bindings or styles
        /// bypass this setter, so the change callback is what reacts to them.
        /// </summary>
        public string PlaceHolderText
        {
            get { return (string)GetValue(PlaceHolderTextProperty); }
            set
            {
                SetValue(PlaceHolderTextProperty, value);
            }
        }

        public Brush PlaceHolder
        {
            get { return (Brush)GetValue(PlaceHolderProperty); }
            set { SetValue(PlaceHolderProperty, value); }
        }



        /// <summary>
        /// Registered with a callback so that every change of the text rebuilds the PlaceHolder
        /// brush.
        /// </summary>
        public static readonly DependencyProperty PlaceHolderTextProperty =
            DependencyProperty.Register("PlaceHolderText", typeof(string),
              typeof(PlaceHolderTextBox), new PropertyMetadata(null,
                                new PropertyChangedCallback(OnPlaceHolderTextChange)));

        /// <summary>
        /// Returns early when the sender is not a PlaceHolderTextBox. Otherwise it replaces
        /// PlaceHolder with a brush built from the new text.
        /// </summary>
        private static void OnPlaceHolderTextChange(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            PlaceHolderTextBox phtBox = d as PlaceHolderTextBox;
            if (phtBox == null)
                return;

            PlaceHolderTextBox placeHolderTextBox = phtBox;
            // The TextBlock copies the box's FontSize now. A later change to FontSize alone does
            // not resize the hint until the text is set again.
            VisualBrush visualBrush = new VisualBrush(new TextBlock()
            {
                Text = e.NewValue.ToString(),
                Foreground = new SolidColorBrush() { Color = Colors.Gray },
                FontSize = phtBox.FontSize,
                ClipToBounds = true
            });
            visualBrush.AlignmentX = AlignmentX.Left;
            visualBrush.AlignmentY = AlignmentY.Center;
            // With Stretch.None the hint keeps its natural size instead of scaling to fill the
            // box, anchored at the left and centred vertically.
            visualBrush.Stretch = Stretch.None;
            VisualBrush visualBrush1 = visualBrush;
            placeHolderTextBox.PlaceHolder = visualBrush1;
        }
        #endregion

    }
}

/*
 * Builds a gray text brush from PlaceHolderText and stores it in PlaceHolder, so the control's
 * template can paint it as a hint. The brush is rebuilt only when the text changes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace miviVel.Video.Management.Views.Controls
{
    public class PlaceHolderTextBox : TextBox
    {
        /// <summary>
        /// This can be set directly, but any later change to PlaceHolderText replaces it with a
        /// newly built brush.
        /// </summary>
        public static readonly DependencyProperty PlaceHolderProperty = DependencyProperty.Register(
            "PlaceHolder", typeof(Brush), typeof(PlaceHolderTextBox), new PropertyMetadata(default(Brush)));

        public static readonly DependencyProperty PlaceHolderTextProperty = DependencyProperty.Register(
            "PlaceHolderText", typeof(string), typeof(PlaceHolderTextBox),
            new PropertyMetadata(null, OnPlaceHolderTextChange));

        public string PlaceHolderText
        {
            get => (string)GetValue(PlaceHolderTextProperty);
            set => SetValue(PlaceHolderTextProperty, value);
        }

        public Brush PlaceHolder
        {
            get => (Brush)GetValue(PlaceHolderProperty);
            set => SetValue(PlaceHolderProperty, value);
        }

        private static void OnPlaceHolderTextChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is PlaceHolderTextBox control))
                return;
            // FontSize is read once, at the moment the text changes, so a later FontSize change
            // leaves the brush at the old size. A null text yields a TextBlock with no text.
            var br = new VisualBrush(new TextBlock { Text = e.NewValue?.ToString(), Foreground = new SolidColorBrush{Color = Colors.Gray}, FontSize = control.FontSize, ClipToBounds = true})
            {
                // Stretch None keeps the text at its natural size instead of scaling it to the
                // box. It is aligned left and centered vertically.
                AlignmentX = AlignmentX.Left,
                AlignmentY = AlignmentY.Center,
                Stretch = Stretch.None
            };
            control.PlaceHolder = br;
        }

    }
}

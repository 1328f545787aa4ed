// Stand-in for Syncfusion's ColorPickerPalette (WPF tools): a button that opens a popup of
// standard colours; picking one sets Color and raises ColorChanged.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Syncfusion.Windows.Tools.Controls
{
    /// <summary>
    /// Lets the user pick a colour from a palette.
    /// </summary>
    public class ColorPickerPalette : Control
    {
        /// <summary>
        /// The picked colour.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(
            "Color", typeof(Color), typeof(ColorPickerPalette),
            new PropertyMetadata(Colors.Black, (d, e) => ((ColorPickerPalette)d).ColorChanged?.Invoke(d, e)));

        /// <summary>
        /// Creates the palette and its popup.
        /// </summary>
        public ColorPickerPalette()
        {
            var panel = new WrapPanel { Width = 120 };
            foreach (var color in new[] { Colors.Black, Colors.White, Colors.Gray, Colors.Red, Colors.Orange,
                Colors.Yellow, Colors.Green, Colors.Blue, Colors.Purple, Colors.Brown })
            {
                var swatch = new Button { Width = 20, Height = 20, Background = new SolidColorBrush(color) };
                swatch.Click += (s, e) =>
                {
                    Color = color;
                    Popup.IsOpen = false;
                };
                panel.Children.Add(swatch);
            }
            Popup = new Popup { Child = panel, PlacementTarget = this, StaysOpen = false };
            // The border shows the palette's Background, which also makes it take the click.
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            Template = new ControlTemplate(typeof(ColorPickerPalette)) { VisualTree = border };
            MouseLeftButtonUp += (s, e) => Popup.IsOpen = true;
        }

        /// <summary>
        /// Raised when Color changes.
        /// </summary>
        public event PropertyChangedCallback ColorChanged;

        /// <summary>
        /// The picked colour.
        /// </summary>
        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        /// <summary>
        /// The popup holding the colours.
        /// </summary>
        public Popup Popup { get; }
    }
}

/*
 * Code-behind for a color picker that exposes a bindable Color. It closes its drop-down by
 * unchecking a toggle button when a palette color changes or the control loses focus.
 */
using System.Windows;
using System.Windows.Media;

namespace ReportTemplateDesigner.Controls
{
    /// <summary>
    /// ColorPickerControl.xaml 的交互逻辑
    /// </summary>
    public partial class ColorPickerControl
    {
        /// <summary>
        /// Registered as a dependency property so Color can be the target of data binding.
        /// </summary>
        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register(
                                        "Color",
                                        typeof(Color),
                                        typeof(ColorPickerControl),
                                        new PropertyMetadata(default(Color)));

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public ColorPickerControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Picking a palette color unchecks the toggle, which closes the palette once a choice is
        /// made.
        /// </summary>
        private void ColorPickerPalette_OnColorChanged(DependencyObject d,
                                                       DependencyPropertyChangedEventArgs e)
        {
            ToggleButton.IsChecked = false;
        }

        /// <summary>
        /// Losing focus also unchecks the toggle, so the palette does not stay open after the user
        /// moves elsewhere.
        /// </summary>
        private void ColorPickerControl_OnLostFocus(object sender, RoutedEventArgs e)
        {
            ToggleButton.IsChecked = false;
        }
    }
}

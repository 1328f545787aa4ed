/*
 * A button whose image, sizing and "active" styling values are dependency properties for its XAML
 * template to bind. The class has no behavior of its own: it registers the properties with
 * defaults and loads its markup in the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace miviVel.Video.Management.Views.Controls
{
    /// <summary>
    /// ImageButton.xaml 的交互逻辑
    /// </summary>
    public partial class ImageButton : Button
    {
        /// <summary>
        /// Default Uniform scales the image to fit its box while keeping its aspect ratio.
        /// </summary>
        public static readonly DependencyProperty StretchProperty = DependencyProperty.Register(
            "Stretch", typeof(Stretch), typeof(ImageButton), new PropertyMetadata(Stretch.Uniform));

        /// <summary>
        /// This wrapper is only for code access. WPF bindings and XAML setters call GetValue and
        /// SetValue directly, so logic added to this getter or setter would be bypassed.
        /// </summary>
        public Stretch Stretch
        {
            get => (Stretch)GetValue(StretchProperty);
            set => SetValue(StretchProperty, value);
        }

        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register(
            "ImageSource", typeof(ImageSource), typeof(ImageButton), new PropertyMetadata(null));

        public ImageSource ImageSource
        {
            get => (ImageSource)GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }

        /// <summary>
        /// Starts at 0, while ImageHeight starts at 48, so the two defaults differ unless a caller
        /// sets both.
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty = DependencyProperty.Register(
            "ImageWidth", typeof(double), typeof(ImageButton), new PropertyMetadata((double)0));

        public double ImageWidth
        {
            get => (double)GetValue(ImageWidthProperty);
            set => SetValue(ImageWidthProperty, value);
        }

        public static readonly DependencyProperty ImageHeightProperty = DependencyProperty.Register(
            "ImageHeight", typeof(double), typeof(ImageButton), new PropertyMetadata((double)48));

        public double ImageHeight
        {
            get => (double)GetValue(ImageHeightProperty);
            set => SetValue(ImageHeightProperty, value);
        }

        /// <summary>
        /// The metadata default is one brush instance created at registration and shared by every
        /// ImageButton that leaves this property unset.
        /// </summary>
        public static readonly DependencyProperty ActiveBackgroundProperty = DependencyProperty.Register(
            "ActiveBackground", typeof(SolidColorBrush), typeof(ImageButton),
            new PropertyMetadata(new SolidColorBrush(Colors.Transparent)));

        public SolidColorBrush ActiveBackground
        {
            get => (SolidColorBrush)GetValue(ActiveBackgroundProperty);
            set => SetValue(ActiveBackgroundProperty, value);
        }

        public static readonly DependencyProperty ActiveBorderBrushProperty = DependencyProperty.Register(
            "ActiveBorderBrush", typeof(SolidColorBrush), typeof(ImageButton),
            new PropertyMetadata(new SolidColorBrush(Colors.Transparent)));

        public SolidColorBrush ActiveBorderBrush
        {
            get => (SolidColorBrush)GetValue(ActiveBorderBrushProperty);
            set => SetValue(ActiveBorderBrushProperty, value);
        }

        /// <summary>
        /// new Thickness() is zero on all four sides, so there is no active border until one is
        /// set.
        /// </summary>
        public static readonly DependencyProperty ActiveBorderThicknessProperty = DependencyProperty.Register(
            "ActiveBorderThickness", typeof(Thickness), typeof(ImageButton), new PropertyMetadata(new Thickness()));

        public Thickness ActiveBorderThickness
        {
            get => (Thickness)GetValue(ActiveBorderThicknessProperty);
            set => SetValue(ActiveBorderThicknessProperty, value);
        }

        /// <summary>
        /// A zero radius on every corner gives square corners by default.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(
            "CornerRadius",
            typeof(CornerRadius), typeof(ImageButton), new PropertyMetadata(new CornerRadius()));

        public CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        /// <summary>
        /// Thickness(4, 0, 0, 0) means left 4, top 0, right 0, bottom 0, giving a 4-unit gap on the
        /// text's left only.
        /// </summary>
        public static readonly DependencyProperty TextMarginProperty = DependencyProperty.Register(
            "TextMargin", typeof(Thickness), typeof(ImageButton), new PropertyMetadata(new Thickness(4, 0, 0, 0)));

        public Thickness TextMargin
        {
            get => (Thickness)GetValue(TextMarginProperty);
            set => SetValue(TextMarginProperty, value);
        }

        /// <summary>
        /// The Horizontal default places image and text side by side.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(
            "Orientation", typeof(Orientation), typeof(ImageButton), new PropertyMetadata(Orientation.Horizontal));

        public Orientation Orientation
        {
            get => (Orientation)GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        /// <summary>
        /// Loads the XAML part that defines the template these properties feed.
        /// </summary>
        public ImageButton()
        {
            InitializeComponent();
        }
    }
}

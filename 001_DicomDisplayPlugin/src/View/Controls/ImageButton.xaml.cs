/*
 * A Button with an image, whose look is set through dependency properties that its XAML can bind:
 * image source, size and stretch, text margin and orientation, corner radius, and an active
 * background and border. The class itself only registers these properties with their defaults and
 * wires up InitializeComponent. The XAML decides which of them are actually used and how.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Button = System.Windows.Controls.Button;

namespace DicomDisplayPlugin.View.Controls
{
    /// <summary>
    /// ImageButton.xaml 的交互逻辑
    /// </summary>
    public partial class ImageButton : Button
    {
        /// <summary>
        /// Defaults to Uniform, which scales the image to fit while keeping its aspect ratio.
        /// </summary>
        public static readonly DependencyProperty StretchProperty = DependencyProperty.Register("Stretch", typeof(Stretch), typeof(ImageButton),
            new PropertyMetadata(Stretch.Uniform));

        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(ImageButton),
            new PropertyMetadata(default(ImageSource)));

        /// <summary>
        /// The width default is 0.0 while the height default is 48.0, so a button that sets neither
        /// gets different defaults for the two sides.
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty = DependencyProperty.Register("ImageWidth", typeof(double), typeof(ImageButton),
            new PropertyMetadata(0.0));

        public static readonly DependencyProperty ImageHeightProperty = DependencyProperty.Register("ImageHeight", typeof(double), typeof(ImageButton),
            new PropertyMetadata(48.0));

        /// <summary>
        /// A default value given in PropertyMetadata is one object shared by every ImageButton. All
        /// buttons that don't set this property use the same transparent brush instance.
        /// </summary>
        public static readonly DependencyProperty ActiveBackgroundProperty = DependencyProperty.Register("ActiveBackground", typeof(SolidColorBrush), typeof(ImageButton),
            new PropertyMetadata(new SolidColorBrush(Colors.Transparent)));

        /// <summary>
        /// Transparent by default, so no active border shows until a brush is supplied.
        /// </summary>
        public static readonly DependencyProperty ActiveBorderBrushProperty = DependencyProperty.Register("ActiveBorderBrush", typeof(SolidColorBrush), typeof(ImageButton),
            new PropertyMetadata(new SolidColorBrush(Colors.Transparent)));

        /// <summary>
        /// An empty Thickness is zero on all four sides.
        /// </summary>
        public static readonly DependencyProperty ActiveBorderThicknessProperty = DependencyProperty.Register("ActiveBorderThickness", typeof(Thickness), typeof(ImageButton),
            new PropertyMetadata(new Thickness()));

        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(ImageButton),
            new PropertyMetadata(new CornerRadius()));

        /// <summary>
        /// Defaults to 4 px on the left only, which spaces the text from the image in the
        /// horizontal layout.
        /// </summary>
        public static readonly DependencyProperty TextMarginProperty = DependencyProperty.Register("TextMargin", typeof(Thickness), typeof(ImageButton),
            new PropertyMetadata(new Thickness(4, 0, 0, 0)));

        /// <summary>
        /// Horizontal by default.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(ImageButton),
            new PropertyMetadata(Orientation.Horizontal));

        public Stretch Stretch
        {
            get => (Stretch)GetValue(StretchProperty);
            set => SetValue(StretchProperty, value);
        }

        public Orientation Orientation
        {
            get => (Orientation)GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        public Thickness TextMargin
        {
            get => (Thickness)GetValue(TextMarginProperty);
            set => SetValue(TextMarginProperty, value);
        }

        public CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public ImageSource ImageSource
        {
            get => (ImageSource)GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }

        public double ImageWidth
        {
            get => (double)GetValue(ImageWidthProperty);
            set => SetValue(ImageWidthProperty, value);
        }

        public double ImageHeight
        {
            get => (double)GetValue(ImageHeightProperty);
            set => SetValue(ImageHeightProperty, value);
        }

        public SolidColorBrush ActiveBackground
        {
            get => (SolidColorBrush)GetValue(ActiveBackgroundProperty);
            set => SetValue(ActiveBackgroundProperty, value);
        }

        public SolidColorBrush ActiveBorderBrush
        {
            get => (SolidColorBrush)GetValue(ActiveBorderBrushProperty);
            set => SetValue(ActiveBorderBrushProperty, value);
        }

        public Thickness ActiveBorderThickness
        {
            get => (Thickness)GetValue(ActiveBorderThicknessProperty);
            set => SetValue(ActiveBorderThicknessProperty, value);
        }

        public ImageButton()
        {
            this.InitializeComponent();
        }
    }
}

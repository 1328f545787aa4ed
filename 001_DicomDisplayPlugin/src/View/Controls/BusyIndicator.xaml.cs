/*
 * Runs the ProgressAnimation storyboard only while the control is visible. The constructor looks
 * up the storyboard, starts the control hidden and hooks IsVisibleChanged, whose handler begins or
 * stops the animation. CircleDiameter and Text only hold values, while a change to TextColor
 * parses the string and pushes a brush onto the Txt element.
 */
namespace DicomDisplayPlugin.View.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Animation;

    public partial class BusyIndicator : UserControl
    {
        /// <summary>
        /// Defaults to 120 when no value is set.
        /// </summary>
        public static readonly DependencyProperty CircleDiameterProperty = DependencyProperty.Register(
            "CircleDiameter",
            typeof(int),
            typeof(BusyIndicator),
            new PropertyMetadata(120));

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text",
            typeof(string),
            typeof(BusyIndicator),
            new PropertyMetadata());

        /// <summary>
        /// Has no default value and only a change runs OnTextColorChanged, so Txt keeps its XAML
        /// foreground until TextColor is first set.
        /// </summary>
        public static readonly DependencyProperty TextColorProperty = DependencyProperty.Register(
            "TextColor",
            typeof(string),
            typeof(BusyIndicator),
            new PropertyMetadata(OnTextColorChanged));
        
        private readonly Storyboard _sb;

        public BusyIndicator()
        {
            this.InitializeComponent();

            // FindResource throws if the key is not found, so ProgressAnimation must be reachable
            // from this control's resources.
            _sb = (Storyboard)this.FindResource("ProgressAnimation");
            // Starting hidden means the first switch to visible raises IsVisibleChanged and so
            // starts the animation.
            this.Visibility = Visibility.Hidden;
            this.IsVisibleChanged += this.OnIsVisibleChanged;
        }


        ~BusyIndicator()
        {
            this.IsVisibleChanged -= this.OnIsVisibleChanged;
        }

        /// <summary>
        /// 圆直径
        /// </summary>
        public int CircleDiameter
        {
            get => (int)this.GetValue(CircleDiameterProperty);
            set => this.SetValue(CircleDiameterProperty, value);
        }

        /// <summary>
        /// 内容
        /// </summary>
        public string Text
        {
            get => (string)this.GetValue(TextProperty);
            set => this.SetValue(TextProperty, value);
        }

        /// <summary>
        /// 文本颜色
        /// </summary>
        public string TextColor
        {
            get => (string)this.GetValue(TextColorProperty);
            set => this.SetValue(TextColorProperty, value);
        }
        

        /// <summary>
        /// Begin restarts the storyboard from its start each time the control becomes visible, and
        /// Stop halts it when the control is hidden.
        /// </summary>
        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                _sb.Begin();
            }
            else
            {
                _sb.Stop();
            }
        }

        private static void OnTextColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is BusyIndicator ct)
            {
                // Takes any string ColorConverter understands, such as a named color or a hex
                // value, and a string it cannot parse makes the conversion throw.
                var t = ColorConverter.ConvertFromString((string)e.NewValue);
                ct.Txt.Foreground =new SolidColorBrush((Color)t);
            }
        }
    }
}

/*
 * Replaces the stock tooltip look with a black, rounded, gray-edged box holding white size-14
 * text, and centres that box beside its target. The Text and Direction dependency properties are
 * copied into the inner TextBlock and into Placement from OnPropertyChanged. OnRenderSizeChanged
 * recomputes the offset that centres the tip along the side it sits on, so a new text that resizes
 * the tip also re-centres it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace miviVel.Video.Management.Views.Controls
{
    class BlackToolTip : ToolTip
    {
        /// <summary>
        /// Text has no default; each change is pushed into _textBlock, which is the only place it
        /// is shown.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
        DependencyProperty.Register("Text", typeof(string), typeof(BlackToolTip), new PropertyMetadata(null));
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Direction only takes effect through OnPropertyChanged, so while it keeps its default
        /// value Placement stays as the ToolTip base class set it.
        /// </summary>
        public static readonly DependencyProperty DirectionProperty =
        DependencyProperty.Register("Direction", typeof(PlacementDirection), typeof(BlackToolTip), new PropertyMetadata(default(PlacementDirection)));
        public PlacementDirection Direction
        {
            get { return (PlacementDirection)GetValue(DirectionProperty); }
            set { SetValue(DirectionProperty, value); }
        }

        private readonly Border _border;
        private readonly TextBlock _textBlock;

        public BlackToolTip()
        {
            // The ToolTip's own chrome is made invisible so that only the inner Border is seen.
            BorderThickness = new Thickness(0);
            Padding = new Thickness(0);
            Background = Brushes.Transparent;
            Foreground = Brushes.Transparent;

            _border = new Border
            {
                Background = Brushes.Black,
                BorderBrush = Brushes.Gray,
                BorderThickness = new Thickness(0.5),
                CornerRadius = new CornerRadius(4)
            };
            _textBlock = new TextBlock
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                Background = Brushes.Transparent,
                Foreground = Brushes.White,
                FontSize = 14,
                Margin = new Thickness(8)
            };

            _border.Child = _textBlock;
            Content = _border;
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            UpdateOffset();
            base.OnRenderSizeChanged(sizeInfo);
        }

        private void UpdateOffset()
        {
            // Without a FrameworkElement target, or with a Direction other than the four sides,
            // both offsets are left unchanged.
            if (PlacementTarget is FrameworkElement element)
            {
                if (Direction == PlacementDirection.Right || Direction == PlacementDirection.Left)
                {
                    double targetHeight = element.ActualHeight;
                    double tipHeight = ActualHeight;
                    // Centres on the vertical axis: a 40-pixel-high target and a 30-pixel-high tip
                    // give (40 - 30) / 2 = 5, and a tip taller than its target gives a negative
                    // offset.
                    double offset = (targetHeight - tipHeight) / 2;
                    VerticalOffset = offset;
                }
                else if(Direction == PlacementDirection.Top || Direction == PlacementDirection.Bottom)
                {
                    double targetWidth = element.ActualWidth;
                    double tipWidth = ActualWidth;
                    double offset = (targetWidth - tipWidth) / 2;
                    HorizontalOffset = offset;
                }
            }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == TextProperty)
            {
                string newVal = (string)e.NewValue;
                _textBlock.Text = newVal;
            }
            if (e.Property == DirectionProperty)
            {
                PlacementDirection newVal = (PlacementDirection)e.NewValue;
                // Each side maps to the PlacementMode of the same name; any other value leaves
                // Placement as it was.
                if (newVal == PlacementDirection.Left)
                {
                    Placement = PlacementMode.Left;
                }
                if (newVal == PlacementDirection.Top)
                {
                    Placement = PlacementMode.Top;
                }
                if (newVal == PlacementDirection.Right)
                {
                    Placement = PlacementMode.Right;
                }
                if (newVal == PlacementDirection.Bottom)
                {
                    Placement = PlacementMode.Bottom;
                }
            }
        }
    }
}

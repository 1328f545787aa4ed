/*
 * A header user control with two visibility properties for its markup to show or hide buttons,
 * both Collapsed by default. Its close handler walks up the visual tree to the hosting Window and
 * closes it.
 */
using System.Windows;
using System.Windows.Controls;
using miviVel.Video.Management.Helpers;

namespace miviVel.Video.Management.Views.Controls
{
    /// <summary>
    /// WindowHeader.xaml 的交互逻辑
    /// </summary>
    public partial class WindowHeader : UserControl
    {
        /// <summary>
        /// Collapsed hides the element and takes no layout space, so these buttons stay hidden
        /// until a host sets Visible.
        /// </summary>
        public static readonly DependencyProperty MinMaxButtonVisibilityProperty =
            DependencyProperty.Register(
                nameof(MinMaxButtonVisibility),
                typeof(Visibility),
                typeof(WindowHeader),
                new PropertyMetadata(Visibility.Collapsed));

        public static readonly DependencyProperty HideButtonVisibilityProperty =
            DependencyProperty.Register(
                nameof(HideButtonVisibility),
                typeof(Visibility), 
                typeof(WindowHeader),
                new PropertyMetadata(Visibility.Collapsed));

        public Visibility MinMaxButtonVisibility
        {
            get => (Visibility)GetValue(MinMaxButtonVisibilityProperty);
            set => SetValue(MinMaxButtonVisibilityProperty, value);
        }

        public Visibility HideButtonVisibility
        {
            get => (Visibility)GetValue(HideButtonVisibilityProperty);
            set => SetValue(HideButtonVisibilityProperty, value);
        }

        public WindowHeader()
        {
            InitializeComponent();
        }
        private void OnClose(object sender, RoutedEventArgs e)
        {
            // If no Window ancestor comes back, the null-conditional call does nothing.
            // Window.Close raises the window's Closing event, and a handler there can cancel the
            // close.
            var window = UIHelper.FindVisualParent<Window>(this);
            window?.Close();
        }
    }
}

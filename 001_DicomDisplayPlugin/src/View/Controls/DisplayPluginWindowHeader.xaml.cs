/*
 * A window header control that exposes two Visibility dependency properties, for the min/max
 * buttons and the hide button. Both default to Collapsed, so the buttons stay hidden unless a user
 * of the control sets or binds them.
 */
using System.Windows;
using System.Windows.Controls;

namespace DicomDisplayPlugin.View.Controls
{
    /// <summary>
    /// DisplayPluginWindowHeader.xaml 的交互逻辑
    /// </summary>
    public partial class DisplayPluginWindowHeader : UserControl
    {
        /// <summary>
        /// Registered under the name "MinMaxButtonVisibility", which XAML bindings must use
        /// exactly. The default is Collapsed.
        /// </summary>
        public static readonly DependencyProperty MinMaxButtonVisibilityProperty =
            DependencyProperty.Register("MinMaxButtonVisibility", typeof(Visibility), typeof(DisplayPluginWindowHeader),
                new PropertyMetadata(Visibility.Collapsed));

        public Visibility MinMaxButtonVisibility
        {
            set => SetValue(MinMaxButtonVisibilityProperty, value);
            get => (Visibility) GetValue(MinMaxButtonVisibilityProperty);
        }

        /// <summary>
        /// Registered as "HideButtonVisibility", also Collapsed by default.
        /// </summary>
        public static readonly DependencyProperty HideButtonVisibilityProperty =
            DependencyProperty.Register("HideButtonVisibility", typeof(Visibility), typeof(DisplayPluginWindowHeader),
                new PropertyMetadata(Visibility.Collapsed));

        public Visibility HideButtonVisibility
        {
            set => SetValue(HideButtonVisibilityProperty, value);
            get => (Visibility)GetValue(HideButtonVisibilityProperty);
        }

        public DisplayPluginWindowHeader()
        {
            this.InitializeComponent();
        }
    }
}

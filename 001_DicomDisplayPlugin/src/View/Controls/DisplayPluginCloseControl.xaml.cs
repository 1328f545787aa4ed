/*
 * Holds the window buttons of a plugin window. The minimize and maximize click handlers walk up
 * the visual tree to the nearest DisplayPluginBaseWindow and forward the click to it, and they do
 * nothing when there is no such ancestor. Two Visibility dependency properties, both defaulting to
 * Visible, let a host show or hide the min/max button and the hide button.
 */
namespace DicomDisplayPlugin.View.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    using DicomDisplayPlugin.Common.Utilities;

    /// <summary>
    ///     DisplayPluginCloseControl.xaml 的交互逻辑
    /// </summary>
    public partial class DisplayPluginCloseControl : UserControl
    {
        /// <summary>
        /// Defaults to Visible, so the minimize and maximize buttons show unless a host changes
        /// this value.
        /// </summary>
        public static readonly DependencyProperty MinMaxButtonVisibilityProperty = DependencyProperty.Register(
            "MinMaxButtonVisibility",
            typeof(Visibility),
            typeof(DisplayPluginCloseControl),
            new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty HideButtonVisibilityProperty = DependencyProperty.Register(
            "HideButtonVisibility",
            typeof(Visibility),
            typeof(DisplayPluginCloseControl),
            new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Initializes a new instance of the <see cref="DisplayPluginCloseControl"/> class.
        /// </summary>
        public DisplayPluginCloseControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets or sets 最大化最小化按钮可见性
        /// </summary>
        public Visibility MinMaxButtonVisibility
        {
            get => (Visibility)this.GetValue(MinMaxButtonVisibilityProperty);
            set => this.SetValue(MinMaxButtonVisibilityProperty, value);
        }

        /// <summary>
        /// Gets or sets 隐藏按钮可见性
        /// </summary>
        public Visibility HideButtonVisibility
        {
            get => (Visibility)this.GetValue(HideButtonVisibilityProperty);
            set => this.SetValue(HideButtonVisibilityProperty, value);
        }

        /// <summary>
        /// 最小化窗口
        /// </summary>
        protected void OnMinimumClick(object sender, RoutedEventArgs e)
        {
            // The search follows visual parents, so the control must sit inside the window's
            // visual tree. The null-conditional call turns a click outside any such window into a
            // no-op.
            var search = UIHelper.FindVisualParent<DisplayPluginBaseWindow>(this);
            search?.OnMinimumClick(sender, e);
        }

        /// <summary>
        /// 最大化窗口
        /// </summary>
        protected void OnMaximumClick(object sender, RoutedEventArgs e)
        {
            // Uses the same lookup as OnMinimumClick, and the window's own OnMaximumClick makes
            // the actual state change.
            var search = UIHelper.FindVisualParent<DisplayPluginBaseWindow>(this);
            search?.OnMaximumClick(sender, e);
        }
    }
}

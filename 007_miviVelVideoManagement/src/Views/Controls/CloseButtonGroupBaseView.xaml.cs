/*
 * Base for the window-button groups: it holds two visibility settings and passes minimise and
 * maximise clicks on to the BaseWindow that contains the control.
 */
using System.Windows;
using System.Windows.Controls;
using miviVel.Video.Management.Helpers;

namespace miviVel.Video.Management.Views.Controls
{
    public class CloseButtonGroupBaseView : UserControl
    {
        /// <summary>
        /// default(Visibility) is Visible, so both buttons show unless a host sets them to Hidden
        /// or Collapsed.
        /// </summary>
        public static readonly DependencyProperty MinMaxButtonVisibilityProperty = DependencyProperty.Register(
            "MinMaxButtonVisibility", typeof(Visibility), typeof(CloseButtonGroupBaseView),
            new PropertyMetadata(default(Visibility)));

        public Visibility MinMaxButtonVisibility
        {
            get => (Visibility) GetValue(MinMaxButtonVisibilityProperty);
            set => SetValue(MinMaxButtonVisibilityProperty, value);
        }
        public static readonly DependencyProperty HideButtonVisibilityProperty = DependencyProperty.Register(
            "HideButtonVisibility", typeof(Visibility), typeof(CloseButtonGroupBaseView),
            new PropertyMetadata(default(Visibility)));

        public Visibility HideButtonVisibility
        {
            get => (Visibility)GetValue(HideButtonVisibilityProperty);
            set => SetValue(HideButtonVisibilityProperty, value);
        }
        protected void OnMinimumClick(object sender, RoutedEventArgs e)
        {
            // The enclosing BaseWindow is looked up through UIHelper.FindVisualParent on every
            // click; when none is found the click does nothing, and the sender and event arguments
            // are passed on unchanged.
            var windowParent = UIHelper.FindVisualParent<BaseWindow>(this);
            windowParent?.OnMinimumClick(sender, e);
        }

        protected void OnMaximumClick(object sender, RoutedEventArgs e)
        {
            var windowParent = UIHelper.FindVisualParent<BaseWindow>(this);
            windowParent?.OnMaximumClick(sender, e);
        }
    }
}

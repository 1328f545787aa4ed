/*
 * Code-behind for a line element on the designer canvas. A left click makes the line's
 * LineViewModel the designer window's current element, focuses the control and marks the event
 * handled. On load, the line's width is set to three quarters of the enclosing WrapPanel's width.
 * Both handlers do nothing unless the DataContext is a LineViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels;
using ReportTemplateDesigner.Helpers;
using ReportTemplateDesigner.ViewModel;

namespace ReportTemplateDesigner.Controls
{
    /// <summary>
    /// LineView.xaml 的交互逻辑
    /// </summary>
    public partial class LineView : UserControl
    {
        public LineView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Selection goes through the MainWindow found up the visual tree, so the click only takes
        /// effect when that window's DataContext is a ReportTemplateDesignerPageViewModel.
        /// </summary>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var lineViewModel = DataContext as LineViewModel;
            if (lineViewModel != null)
            {
                //Mouse left button DOWN, set selected
                var parent = UIHelper.FindVisualParent<MainWindow>(this);
                var designerVm = parent.DataContext as ReportTemplateDesignerPageViewModel;
                if (designerVm != null)
                {
                    designerVm.CurrentElement = lineViewModel;
                    this.Focus();
                    //e.Handled设为true，可以阻止父Canvas元素的鼠标事件，即可以阻止背景颜色的框选事件被触发
                    e.Handled = true;
                }
            }
        }

        private void LineView_OnLoaded(object sender, RoutedEventArgs e)
        {
            var lineViewModel = DataContext as LineViewModel;
            if (lineViewModel != null)
            {
                var reportViewControl = UIHelper.FindVisualParent<WrapPanel>(this);
                lineViewModel.IsChanging = true;
                // Width is three quarters of the panel's current ActualWidth, for example 800
                // gives 600, and it is assigned while IsChanging is true.
                lineViewModel.Width = reportViewControl.ActualWidth * 3.0 / 4;
                lineViewModel.IsChanging = false;
            }
        }
    }
}

/*
 * Code-behind for a space element: a left click makes its SpaceViewModel the designer's current
 * element, focuses the control and marks the event handled.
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
    /// SpaceView.xaml 的交互逻辑
    /// </summary>
    public partial class SpaceView : UserControl
    {
        public SpaceView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This mirrors LineView's click handling. It stops the press at this control only after a
        /// designer view model is found, and otherwise leaves it to the parent canvas.
        /// </summary>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var spaceViewModel = DataContext as SpaceViewModel;
            if (spaceViewModel != null)
            {
                //Mouse left button DOWN, set selected
                var parent = UIHelper.FindVisualParent<MainWindow>(this);
                var designerVm = parent.DataContext as ReportTemplateDesignerPageViewModel;
                if (designerVm != null)
                {
                    designerVm.CurrentElement = spaceViewModel;
                    this.Focus();
                    //e.Handled设为true，可以阻止父Canvas元素的鼠标事件，即可以阻止背景颜色的框选事件被触发
                    e.Handled = true;
                }
            }
        }
    }
}

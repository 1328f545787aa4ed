/*
 * Code-behind for a single-selected element view that deletes its view model on Back or Delete and
 * marks it current on a left mouse press. Both handlers act only when the DataContext is a
 * SingleSelectedViewModel.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels;
using ReportTemplateDesigner.Helpers;
using ReportTemplateDesigner.ViewModel;

namespace ReportTemplateDesigner.Controls
{
    /// <summary>
    /// SingleSelectedView.xaml 的交互逻辑
    /// </summary>
    public partial class SingleSelectedView : UserControl
    {
        public SingleSelectedView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Back and Delete are treated alike. As a preview handler it runs before the view's
        /// children see the key, and it leaves the event unhandled.
        /// </summary>
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                var singleSlectedVm = DataContext as SingleSelectedViewModel;
                singleSlectedVm?.Delete();
            }
        }

        /// <summary>
        /// This runs in the preview phase, so selection happens before child controls get the
        /// press. Unlike LineView it neither focuses the control nor sets Handled, so the press
        /// still reaches the handlers below.
        /// </summary>
        private void SingleSelectedView_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var singleslectedViewModel = DataContext as SingleSelectedViewModel;
            if (singleslectedViewModel != null)
            {
                //Mouse left button DOWN, set selected
                var parent = UIHelper.FindVisualParent<MainWindow>(this);
                var designerVm = parent.DataContext as ReportTemplateDesignerPageViewModel;
                if (designerVm != null)
                {
                    designerVm.CurrentElement = singleslectedViewModel;
                }
            }
        }
    }
}

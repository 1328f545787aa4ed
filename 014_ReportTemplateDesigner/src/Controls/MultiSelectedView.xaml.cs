/*
 * Code-behind for a view bound to a MultiSelectedViewModel. Backspace or Delete forwards a delete
 * request to the view model. A left mouse press anywhere inside the view makes that view model the
 * designer's current element.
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
    /// MultiSelectedView.xaml 的交互逻辑
    /// </summary>
    public partial class MultiSelectedView
    {
        #region Constructor
        public MultiSelectedView()
        {
            InitializeComponent();
        }
        #endregion

        #region Event Handler

        /// <summary>
        /// Runs during tunnelling, before child controls handle the key. The event is left
        /// unhandled, so the key also reaches them.
        /// </summary>
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                MultiSelectedViewModel vm = DataContext as MultiSelectedViewModel;
                vm?.Delete();
            }
        }

        /// <summary>
        /// Being a preview handler, it fires even when a child element later consumes the click. It
        /// never sets Handled, so the click still reaches those children.
        /// </summary>
        private void MultiSelectedView_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MultiSelectedViewModel viewModel = DataContext as MultiSelectedViewModel;
            if (viewModel != null)
            {
                // The designer's view model comes from the DataContext of the MainWindow found
                // above this control in the visual tree.
                ReportTemplateDesignerPageViewModel desViewModel = UIHelper.FindVisualParent<MainWindow>(this).DataContext as ReportTemplateDesignerPageViewModel;
                if (desViewModel != null)
                {
                    desViewModel.CurrentElement = viewModel;
                }
            }
        }

        #endregion
    }
}

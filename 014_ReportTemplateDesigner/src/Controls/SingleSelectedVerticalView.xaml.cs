/*
 * Code-behind for a view bound to a SingleSelectedVerticalViewModel. A left mouse press inside it
 * makes that view model the designer's current element.
 */
using System.Windows;
using System.Windows.Input;
using Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels;
using ReportTemplateDesigner.Helpers;
using ReportTemplateDesigner.ViewModel;

namespace ReportTemplateDesigner.Controls
{
    /// <summary>
    /// SingleSelectedVerticalView.xaml 的交互逻辑
    /// </summary>
    public partial class SingleSelectedVerticalView
    {
        #region Constructor
        public SingleSelectedVerticalView()
        {
            InitializeComponent();
        }
        #endregion

        #region Event Handler
        /// <summary>
        /// The preview event fires before any child handles the press, so clicks on inner controls
        /// also select the view. Handled is not set, so those controls still get the click.
        /// </summary>
        private void SingleSelectedView_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SingleSelectedVerticalViewModel viewModel = DataContext as SingleSelectedVerticalViewModel;
            if (viewModel != null)
            {
                // Selection needs both the right view model type and a
                // ReportTemplateDesignerPageViewModel on the enclosing MainWindow. Otherwise
                // nothing changes.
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

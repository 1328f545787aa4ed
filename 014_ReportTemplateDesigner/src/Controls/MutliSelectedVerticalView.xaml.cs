/*
 * Code-behind for a view bound to a MultiSelectedVerticalViewModel. Both a left mouse press inside
 * it and focus arriving in it select that view model as the designer's current element. Neither
 * path marks its event handled, so child controls keep receiving clicks and focus normally.
 */
using System.Windows;
using System.Windows.Input;
using Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels;
using ReportTemplateDesigner.Helpers;
using ReportTemplateDesigner.ViewModel;

namespace ReportTemplateDesigner.Controls
{
    /// <summary>
    /// MutliSelectedVerticalView.xaml 的交互逻辑
    /// </summary>
    public partial class MutliSelectedVerticalView
    {
        #region Constructor
        public MutliSelectedVerticalView()
        {
            InitializeComponent();
        }
        #endregion

        #region Event Handler

        /// <summary>
        /// The preview form catches presses on any descendant before that descendant acts. The
        /// selection is made even if the child then consumes the click.
        /// </summary>
        private void MutliSelectedVerticalView_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MultiSelectedVerticalViewModel viewModel = DataContext as MultiSelectedVerticalViewModel;
            if (viewModel != null)
            {
                ReportTemplateDesignerPageViewModel desViewModel = UIHelper.FindVisualParent<MainWindow>(this).DataContext as ReportTemplateDesignerPageViewModel;
                if (desViewModel != null)
                {
                    desViewModel.CurrentElement = viewModel;
                }
            }
        }

        /// <summary>
        /// Covers selection by keyboard navigation. GotFocus bubbles, so focus landing on any child
        /// also reaches this handler. It repeats the same two type checks as the mouse handler.
        /// </summary>
        private void UserControl_GotFocus(object sender, RoutedEventArgs e)
        {
            MultiSelectedVerticalViewModel vm = DataContext as MultiSelectedVerticalViewModel;
            if (vm != null)
            {
                ReportTemplateDesignerPageViewModel desViewModel = UIHelper.FindVisualParent<MainWindow>(this).DataContext as ReportTemplateDesignerPageViewModel;
                if (desViewModel != null)
                {
                    desViewModel.CurrentElement = vm;
                }
            }
        }

        #endregion
    }
}

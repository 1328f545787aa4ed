/*
 * Code-behind for a view bound to an InputImageViewModel. A left mouse press on it selects that
 * view model as the designer's current element, focuses this control and consumes the press.
 */
using System.Windows;
using System.Windows.Input;
using Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels;
using ReportTemplateDesigner.Helpers;
using ReportTemplateDesigner.ViewModel;

namespace ReportTemplateDesigner.Controls
{
    /// <summary>
    /// InputImageView.xaml 的交互逻辑
    /// </summary>
    public partial class InputImageView
    {
        #region Constructor
        public InputImageView()
        {
            InitializeComponent();
        }
        #endregion

        #region Event Handler
        /// <summary>
        /// The view model must be an InputImageViewModel and the main window's DataContext a
        /// ReportTemplateDesignerPageViewModel. Otherwise selection, focus and handling are all
        /// skipped.
        /// </summary>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InputImageViewModel imageVm = DataContext as InputImageViewModel;
            if (imageVm != null)
            {
                ReportTemplateDesignerPageViewModel desviewModel = UIHelper.FindVisualParent<MainWindow>(this).DataContext as ReportTemplateDesignerPageViewModel;
                if (desviewModel != null)
                {
                    desviewModel.CurrentElement = imageVm;
                    // Move focus to editor
                    this.Focus();
                    // Handling the press here keeps ancestors that ignore handled events from also
                    // acting on it.
                    e.Handled = true;
                }
            }
        }
        #endregion
    }
}

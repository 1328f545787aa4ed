/*
 * Code-behind for a view bound to an InputImageListViewModel. A left mouse press on it makes that
 * view model the designer's current element, moves keyboard focus to this control and consumes the
 * press.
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
    /// ImageListView.xaml 的交互逻辑
    /// </summary>
    public partial class ImageListView
    {
        #region Constructor
        public ImageListView()
        {
            InitializeComponent();
        }
        #endregion

        #region Event Handler

        /// <summary>
        /// Does nothing unless the DataContext is an InputImageListViewModel and the main window's
        /// DataContext is a ReportTemplateDesignerPageViewModel. In either failing case the press
        /// is left unhandled.
        /// </summary>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InputImageListViewModel imageListVm = DataContext as InputImageListViewModel;
            if (imageListVm != null)
            {
                // The designer view model is reached through the enclosing MainWindow, found by
                // walking up the visual tree from this control.
                ReportTemplateDesignerPageViewModel desviewModel = UIHelper.FindVisualParent<MainWindow>(this).DataContext as ReportTemplateDesignerPageViewModel;
                if (desviewModel != null)
                {
                    desviewModel.CurrentElement = imageListVm;
                    // Move focus to editor
                    this.Focus();
                    // Marking the press handled keeps handlers further along the route from
                    // reacting to the same click, unless they ask for handled events.
                    e.Handled = true;
                }
            }
        }

        #endregion
    }
}

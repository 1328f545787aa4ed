/*
 * Code-behind for a view bound to a PageNumberElementViewModel. A left mouse press selects it as
 * the designer's current element and consumes the event.
 */
using System.Windows;
using System.Windows.Input;
using Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels;
using ReportTemplateDesigner.Helpers;
using ReportTemplateDesigner.ViewModel;

namespace ReportTemplateDesigner.Controls
{
    /// <summary>
    /// PageNumberView.xaml 的交互逻辑
    /// </summary>
    public partial class PageNumberView
    {
        #region Constructor
        public PageNumberView()
        {
            InitializeComponent();
        }
        #endregion

        #region Event Handler
        /// <summary>
        /// Unlike the image views, this handler does not move keyboard focus. It only changes the
        /// selection.
        /// </summary>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            PageNumberElementViewModel pageNumberVm = DataContext as PageNumberElementViewModel;
            if (pageNumberVm != null)
            {
                ReportTemplateDesignerPageViewModel desviewModel = UIHelper.FindVisualParent<MainWindow>(this).DataContext as ReportTemplateDesignerPageViewModel;
                if (desviewModel != null)
                {
                    desviewModel.CurrentElement = pageNumberVm;
                    // The press is consumed only when selection actually happened. If either type
                    // check fails, it keeps routing.
                    e.Handled = true;
                }
            }
        }
        #endregion
    }
}

/*
 * Code-behind for a date/time element on the design surface. A left click makes its
 * DateTimeViewModel the page's current element.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ReportTemplateDesigner.Helpers;
using ReportTemplateDesigner.ViewModel;
using Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels;

namespace ReportTemplateDesigner.Controls
{
    /// <summary>
    /// DateTimeView.xaml 的交互逻辑
    /// </summary>
    public partial class DateTimeView : UserControl
    {
        public DateTimeView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The event is marked handled only once the page view model is found. That stops the click
        /// from travelling on to ancestors, which could otherwise select a different element.
        /// </summary>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.DataContext is DateTimeViewModel dateTime)
            {
                if (this.FindVisualParent<MainWindow>().DataContext is ReportTemplateDesignerPageViewModel vm)
                {
                    vm.CurrentElement = dateTime;
                    e.Handled = true;
                }
            }
        }
    }
}

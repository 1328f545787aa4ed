/*
 * Code-behind for a text input view bound to an InputTextViewModel. Gaining focus makes that view
 * model the designer's current element, and Backspace or Delete asks it to delete.
 */
using System.Windows;
using System.Windows.Input;
using Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels;
using ReportTemplateDesigner.ViewModel;
using ReportTemplateDesigner.Helpers;

namespace ReportTemplateDesigner.Controls
{
    /// <summary>
    /// InputTextView.xaml 的交互逻辑
    /// </summary>
    public partial class InputTextView 
    {
        #region Constructor
        public InputTextView()
        {
            InitializeComponent();
        }
        #endregion

        #region Event Handler
        /// <summary>
        /// Selection follows keyboard focus here rather than a mouse press. Tabbing into the view
        /// therefore selects it too.
        /// </summary>
        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            InputTextViewModel ivm = DataContext as InputTextViewModel;
            if (ivm != null)
            {
                ReportTemplateDesignerPageViewModel desviewModel = UIHelper.FindVisualParent<MainWindow>(this).DataContext as ReportTemplateDesignerPageViewModel;
                if (desviewModel != null)
                {
                    desviewModel.CurrentElement = ivm;
                }
            }
        }

        /// <summary>
        /// As a preview event this runs before the inner controls see the key. Because the event is
        /// not marked handled, the key still continues to them after Delete runs.
        /// </summary>
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                InputTextViewModel vm = DataContext as InputTextViewModel;
                // The null-conditional call skips deletion when the DataContext is not an
                // InputTextViewModel.
                vm?.Delete();
            }
        }
        #endregion
    }
}

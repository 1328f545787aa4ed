/*
 * Keeps the formula text box selection and the CustomizeCalculationWindowViewModel in step both
 * ways. Selection changes in the box are copied into the view model's start and length. When the
 * view model raises FormulaTextSelectRequested, the box is focused and that stored range is
 * selected again. The subscription moves to each new view model whenever the DataContext changes.
 */
using ReportTemplateDesigner.Controls;
using ReportTemplateDesigner.ViewModel;
using System;
using System.Windows;
using System.Windows.Input;

namespace ReportTemplateDesigner.Views
{
    public partial class CustomizeCalculationWindow : BaseWindow
    {
        public CustomizeCalculationWindow()
        {
            InitializeComponent();
            CaptionElements = new FrameworkElement[] { Header };
        }
        
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // OldValue is null on the first assignment. Otherwise the old view model is
            // unsubscribed so that it can no longer move the selection in this window.
            if (e.OldValue != null)
            {
                ((CustomizeCalculationWindowViewModel)e.OldValue).FormulaTextSelectRequested -= OnFormulaTextSelectRequested;
            }
            ((CustomizeCalculationWindowViewModel)e.NewValue).FormulaTextSelectRequested += OnFormulaTextSelectRequested;
        }

        private void OnFormulaButtonMouseEnter(object sender, MouseEventArgs e)
        {
            FormulaTextBox.Focus();
        }

        private void OnFormulaSelectionChanged(object sender, RoutedEventArgs e)
        {
            var viewModel = (CustomizeCalculationWindowViewModel)DataContext;
            var textBox = (PlaceHolderTextBox)sender;
            viewModel.FormulaSelectionStart = textBox.SelectionStart;
            viewModel.FormulaSelectionLength = textBox.SelectionLength;

        }

        private void OnFormulaTextSelectRequested(object sender, EventArgs e)
        {
            var viewModel = (CustomizeCalculationWindowViewModel)DataContext;
            FormulaTextBox.Focus();
            // Select uses the range last copied in by OnFormulaSelectionChanged, unless the view
            // model has changed it since.
            FormulaTextBox.Select(viewModel.FormulaSelectionStart, viewModel.FormulaSelectionLength);
        }
    }
}

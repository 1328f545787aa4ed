/*
 * Keeps the results list scrolled to its newest entry. When the DataContext changes, the handler
 * moves from the old view model's ResultsInFetus collection to the new one. Each Add to that
 * collection scrolls the list's template ScrollViewer to the end.
 */
using DicomDisplayPlugin.ViewModels.DicomMeasure.Results;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace DicomDisplayPlugin.View.DicomDisplayer.DicomResults
{
    /// <summary>
    /// DicomResultsControl.xaml 的交互逻辑
    /// </summary>
    public partial class DicomResultsControl
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public DicomResultsControl()
        {
            InitializeComponent();

            // The subscription is made before any DataContext is set, so the first view model is
            // picked up as well.
            DataContextChanged += DicomResultsControl_DataContextChanged;
        }

        /// <summary>
        /// 析构函数
        /// </summary>
        ~DicomResultsControl()
        {
            DataContextChanged -= DicomResultsControl_DataContextChanged;
        }

        /// <summary>
        /// DataContext值改变事件处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DicomResultsControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Detaching from the old collection stops additions there from scrolling this list.
            if (e.OldValue is DicomResultsControlViewModel viewModel)
            {
                viewModel.ResultsInFetus.CollectionChanged -= ResultsInFetus_CollectionChanged;
            }

            if (e.NewValue is DicomResultsControlViewModel newViewModel)
            {
                newViewModel.ResultsInFetus.CollectionChanged += ResultsInFetus_CollectionChanged;
            }
        }

        /// <summary>
        /// ResultsInFetus 的Collection变化事件处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ResultsInFetus_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only additions scroll the list; removals, moves, replacements and resets leave the
            // scroll position as it is.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                ScrollToEnd();
            }
        }

        /// <summary>
        /// 将当前ResultsInFetus中的新增项滚动到可见
        /// </summary>
        public void ScrollToEnd()
        {
            // The ScrollViewer is looked up by name inside the list view's applied template. If
            // none is found, nothing scrolls.
            var target = resultslistView.Template.FindName("PART_ScrollViewer", resultslistView);
            if (target != null)
            {
                if (target is ScrollViewer scrollViewer)
                {
                    scrollViewer.ScrollToEnd();
                }
            }
        }
    }
}

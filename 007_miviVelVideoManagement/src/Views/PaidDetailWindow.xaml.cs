/*
 * Code-behind for a window that shows the paid details of one video. It builds a
 * PaidDetailViewModel from the given id and asks it for more rows whenever the grid is scrolled to
 * the very bottom.
 */
using System.Windows.Controls;
using miviVel.Video.Management.ViewModels;

namespace miviVel.Video.Management.Views
{
    /// <summary>
    /// PaidDetailWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PaidDetailWindow
    {
        public PaidDetailWindow(string viedoId)
            : base(true)
        {
            InitializeComponent();
            ViewModel = new PaidDetailViewModel(viedoId);
        }

        private void DataGridName_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // A grid whose content fits without scrolling has a ScrollableHeight of 0, so it never
            // triggers loading more.
            if (e.OriginalSource is ScrollViewer scrollViewer && scrollViewer.ScrollableHeight > 0) //ScrollViewer
            {
                // Loading happens only when the offset exactly equals the maximum offset, that is,
                // at the very bottom.
                if ((scrollViewer.ScrollableHeight).Equals(scrollViewer.VerticalOffset))
                {
                    //当滚动到最下方继续滚动加载更多
                    if (ViewModel is PaidDetailViewModel model)
                    {
                        model.ShowMoreCommand.Execute(null);
                    }
                }
            }
        }

    }
}

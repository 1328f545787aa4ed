/*
 * Code-behind for a statistics window for one video, given by id and name. It sets the application
 * icon and creates a StatisticsViewModel. Scrolling the grid to the bottom requests more rows
 * through ShowMoreCommand, and pressing Return in the input box runs SearchCommand.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using miviVel.Video.Management.ViewModels;

namespace miviVel.Video.Management.Views
{
    /// <summary>
    /// StatisticsWindow.xaml 的交互逻辑
    /// </summary>
    public partial class StatisticsWindow
    {
        public StatisticsWindow(string viedoId, string videoName)
            : base(true)
        {
            InitializeComponent();
            ImageSource source = (ImageSource)FindResource("AppIconBitmap");
            Icon = source;
            ViewModel = new StatisticsViewModel(viedoId, videoName);
        }

        private void DataGridName_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // A grid with a ScrollableHeight of 0 does not scroll, so it never asks for more rows.
            if (e.OriginalSource is ScrollViewer scrollViewer && scrollViewer.ScrollableHeight > 0) //ScrollViewer
            {
                // An exact comparison means more rows load only when the offset reaches the last
                // scrollable position.
                if ((scrollViewer.ScrollableHeight).Equals(scrollViewer.VerticalOffset))
                {
                    //当滚动到最下方继续滚动加载更多
                    if (ViewModel is StatisticsViewModel model)
                    {
                        model.ShowMoreCommand.Execute(null);
                    }
                }
            }
        }

        private void OnInputBoxKeyDown(object sender, KeyEventArgs e)
        {
            // Only Return triggers a search; every other key is ignored here.
            if (e.Key == Key.Return)
            {
                if (ViewModel is StatisticsViewModel model)
                {
                    model.SearchCommand.Execute(null);
                }
            }
        }
    }
}

/*
 * Fits a DataGrid to the main window's height and widens the UploadProgress and Operate columns to
 * 82 and 80 pixels when the current language is not Chinese.
 */
using System.Windows;
using System.Windows.Controls;
using miviVel.Video.Management.ViewModels;
using Alsaren.IUS.Common.Utilities;

namespace miviVel.Video.Management.Views
{
    public partial class VideoTransferListWindow : UserControl
    {
        public VideoTransferListWindow()
        {
            InitializeComponent();
            MainWindow.Instance.SizeChanged += SizeChangedHandler;

            if(TranslateHelper.CurrentLanguage != "Chinese")
            {
                UploadProgress.Width = new DataGridLength(82);
                Operate.Width = new DataGridLength(80);
            }
        }

        private void SizeChangedHandler(object sender, SizeChangedEventArgs e)
        {
            // The grid is 130 pixels shorter than the main window: an 800-pixel window gives a
            // 670-pixel grid.
            DataGrid.Height = e.NewSize.Height - 130;
        }    
    }
}

/*
 * Code-behind for a static image's settings panel that lets the user pick a new image file. The
 * image is fitted into the element's current box while keeping its aspect ratio. The previous
 * size, the fitted size and the file's bytes are then written to the StaticImageViewModel.
 */
using System.IO;
using System.Windows.Controls;
using Microsoft.Win32;
using Alsaren.IUS.Common.Utilities;
using Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels;
using ReportTemplateDesigner.Helpers;
using ReportTemplateDesigner.ViewModel;

namespace ReportTemplateDesigner.Controls
{
    /// <summary>
    /// StaticImageElementSettingView.xaml 的交互逻辑
    /// </summary>
    public partial class StaticImageElementSettingView : UserControl
    {
        public StaticImageElementSettingView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Nothing changes if the dialog is cancelled or the DataContext's ElementViewModel is not
        /// a StaticImageViewModel. The file is still read before that second check.
        /// </summary>
        private void OnChangeImageSource(object sender, System.Windows.RoutedEventArgs e)
        {
            //OpenFileDialog to select image
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Filter = TranslateHelper.Translate("Image") + "|*.png;*.jpg;*.jpeg;*.bmp"
            };
            bool? result = openFileDialog.ShowDialog();
            if (result == true)
            {
                byte[] newImageBytes = File.ReadAllBytes(openFileDialog.FileName);
                var imageElementSettingViewModel = DataContext as ImageElementSettingViewModel;
                var staticImageViewModel = imageElementSettingViewModel?.ElementViewModel as StaticImageViewModel;
                if (staticImageViewModel != null)
                {
                    // The size before the change is saved first, because Width and Height are
                    // overwritten below and the old box also becomes the limit the new image must
                    // fit.
                    staticImageViewModel.OriginalWidth = staticImageViewModel.Width;
                    staticImageViewModel.OriginalHeight = staticImageViewModel.Height;
                    staticImageViewModel.IsChanging = true;
                    var maxWidth = staticImageViewModel.Width;
                    var maxHeight = staticImageViewModel.Height;
                    //Calculate new image size by image source size and ratio
                    var newImage = BitmapSourceHelper.BytesToBitmapSource(newImageBytes);
                    // The natural size is the pixel size scaled by 3/4, and the ratio keeps
                    // proportions. For a 1000×500 image, ratio is 2 and the natural size is
                    // 750×375.
                    var imageRatio = newImage.PixelWidth * 1.0 / newImage.PixelHeight;
                    var imageWidth = newImage.PixelWidth * 1.0 * 3/4;
                    var imageHeight = newImage.PixelHeight * 1.0 * 3/4;
                    // The image is too wide, so it is fitted to maxWidth. With a 600×400 box,
                    // target is 600/2 = 300, which is not above 400, so the result is 600×300. If
                    // target exceeds maxHeight, height is limited instead.
                    if (imageWidth > maxWidth)
                    {
                        var target = maxWidth / imageRatio;
                        if (target > maxHeight)
                        {
                            staticImageViewModel.Height = maxHeight;
                            staticImageViewModel.Width = maxHeight * imageRatio;
                        }
                        else
                        {
                            staticImageViewModel.Height = target;
                            staticImageViewModel.Width = maxWidth;
                        }
                    }
                    else if (imageHeight > maxHeight)
                    {
                        // The width fits but the height does not, so height is clamped and width
                        // follows the ratio.
                        staticImageViewModel.Height = maxHeight;
                        staticImageViewModel.Width = maxHeight * imageRatio;
                    }
                    else
                    {
                        // The image fits inside the box and keeps its 3/4-scaled natural size.
                        staticImageViewModel.Height = imageHeight;
                        staticImageViewModel.Width = imageWidth;
                    }
                    // NewWidth and NewHeight record the fitted size next to the saved original
                    // size. The new bytes are then stored before IsChanging is cleared.
                    staticImageViewModel.NewWidth = staticImageViewModel.Width;
                    staticImageViewModel.NewHeight = staticImageViewModel.Height;
                    staticImageViewModel.Source = newImageBytes;
                    staticImageViewModel.IsChanging = false;
                }
            }
        }
    }
}

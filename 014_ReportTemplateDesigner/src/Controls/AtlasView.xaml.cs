/*
 * Shows an atlas element on the design surface as a grid of placeholder pictures whose count
 * follows the bound AtlasViewModel's Row and Column. When the data context changes, the control
 * detaches from the old view model, rebuilds the grid and subscribes to the new one, so later Row
 * or Column changes rebuild the grid again. Every rebuild clears the UniformGrid and refills it in
 * row order from three embedded sample images. Clicking the control makes its view model the
 * designer's current element.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using ReportTemplateDesigner.Helpers;
using ReportTemplateDesigner.ViewModel;
using Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels;

namespace ReportTemplateDesigner.Controls
{
    /// <summary>
    /// AtlasView.xaml 的交互逻辑
    /// </summary>
    public partial class AtlasView : UserControl
    {
        public AtlasView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Selection happens only when this control holds an AtlasViewModel and the MainWindow
        /// ancestor's DataContext is the designer page view model; otherwise the click is left to
        /// bubble.
        /// </summary>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (DataContext is AtlasViewModel atlasViewModel)
            {
                var mainWindow = UIHelper.FindVisualParent<MainWindow>(this);
                if (mainWindow.DataContext is ReportTemplateDesignerPageViewModel designerViewModel)
                {
                    designerViewModel.CurrentElement = atlasViewModel;
                    this.Focus();
                    e.Handled = true;//防止冒泡
                }
            }
        }

        private void AtlasView_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Detaching keeps Row or Column changes on the previous view model from rebuilding
            // this control's grid after it has been rebound.
            if (e.OldValue is AtlasViewModel oldAtlasContent)
            {
                oldAtlasContent.PropertyChanged -= OnAtlasSettingViewModelPropertyChanged;
            }

            if (DataContext is AtlasViewModel atlasViewModel)
            {
                AddImagePlaceHolderViews();
                atlasViewModel.PropertyChanged += OnAtlasSettingViewModelPropertyChanged;
            }
        }

        private void OnAtlasSettingViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(AtlasViewModel.Row) ||
                e.PropertyName == nameof(AtlasViewModel.Column))
            {
                AddImagePlaceHolderViews();
            }
        }

        /// <summary>
        /// Fills the grid with Row × Column images: Row − 1 rows of the first picture, then Column
        /// − 1 of the second, then one of the third as the last cell. With Row 3 and Column 2 that
        /// is four first images, one second and one third, six in all. The third image is added
        /// after the loops even when Row or Column is zero.
        /// </summary>
        private void AddImagePlaceHolderViews()
        {
            // Clearing first stops repeated rebuilds from piling new placeholders onto the old
            // ones.
            UniformGrid.Children.Clear();
            if (DataContext is AtlasViewModel atlasViewModel)
            {
                Uri defaultImg = new Uri("Resources/Images/DefaultUltrasonicImage.png", UriKind.Relative);
                Uri defaultImg2 = new Uri("Resources/Images/DefaultUltrasonicImage2.png", UriKind.Relative);
                Uri defaultImg3 = new Uri("Resources/Images/DefaultUltrasonicImage3.png", UriKind.Relative);

                using (Stream picStream = System.Windows.Application.GetResourceStream(defaultImg)?.Stream)
                using (Stream picStream2 = System.Windows.Application.GetResourceStream(defaultImg2)?.Stream)
                using (Stream picStream3 = System.Windows.Application.GetResourceStream(defaultImg3)?.Stream)
                {
                    byte[] picData = LoadImageHelper.StreamToBytes(picStream);//图片数据
                    byte[] picData2 = LoadImageHelper.StreamToBytes(picStream2);//图片数据
                    byte[] picData3 = LoadImageHelper.StreamToBytes(picStream3);//图片数据

                    //每一行创建相同的图片
                    for (int i = 0; i < atlasViewModel.Row - 1; i++)
                    {
                        for (int j = 0; j < atlasViewModel.Column; j++)
                        {
                            CreateImage(picData, atlasViewModel);
                        }
                    }

                    //最后一行创建不同图片
                    for (int k = 0; k < atlasViewModel.Column - 1; k++)
                    {
                        CreateImage(picData2, atlasViewModel);
                    }

                    CreateImage(picData3, atlasViewModel);
                }
            }
        }

        /// <summary>
        /// Width depends only on the grid shape. With more than one column, Row above 4 gives 260
        /// and Row of exactly 4 gives 280; otherwise the placeholder keeps its own width. For
        /// example, Row 5 with Column 3 yields cells 260 wide.
        /// </summary>
        private void CreateImage(byte[] data, AtlasViewModel atlasViewModel)
        {
            var view = new ImagePlaceHolderView()
            {
                Source = BitmapSourceHelper.BytesToBitmapSource(data)
            };
            if (atlasViewModel.Column > 1)
            {
                if (atlasViewModel.Row > 4)
                {
                    view.Width = 260;
                    UniformGrid.Children.Add(view);
                }
                else if (atlasViewModel.Row > 3)
                {
                    view.Width = 280;
                    UniformGrid.Children.Add(view);
                }
                else
                {
                    UniformGrid.Children.Add(view);
                }
            }
            else
            {
                UniformGrid.Children.Add(view);
            }
        }
    }
}

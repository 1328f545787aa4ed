/*
 * Code-behind for a multi-image display panel that does four jobs: it registers a scan-image
 * template with the shared image storager, exports the active displayer's measurement results to
 * an Excel file, switches a full-screen layout, and copies score text into the view model. The
 * registration follows DataContextChanged: an old context is unregistered, and a new one gets a
 * fresh DisplayPluginImageTemplate. Full screen works in two steps. The panel first asks the
 * enclosing window, found by its type name, to change mode through reflection, then collapses the
 * surrounding areas and stretches DisplayArea over the grid.
 */
using System;
using System.Text;
using DicomDisplayPlugin.ViewModels;
using DisplayPlugin;
using DisplayPlugin.ViewModels;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

using DicomDisplayPlugin.DicomDisplayer;
using DicomDisplayPlugin.View.Controls;
using DisplayPlugin.Common.Interfaces;
using Alsaren.IUS.Common.Config;
using Alsaren.IUS.Common.Discs;
using Alsaren.IUS.Common.Firebase;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Setting;
using Alsaren.IUS.Common.Utilities;
using static DisplayPlugin.Display.DisplayHelper;
using Microsoft.Win32;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace DicomDisplayPlugin.View
{
    /// <summary>
    /// ThirdDicomMultiDisplayPanel.xaml 的交互逻辑
    /// </summary>
    public partial class ThirdDicomMultiDisplayPanel : UserControl, IClientDisplayPanel
    {
        public ThirdDicomMultiDisplayPanel()
        {
            InitializeComponent();
            // Subscribing here covers every later DataContext change, including the first
            // assignment after construction.
            this.DataContextChanged += OnDataContextChanged;
        }

        ~ThirdDicomMultiDisplayPanel()
        {
            // Detaches the handler added in the constructor.
            this.DataContextChanged -= OnDataContextChanged;
        }


        #region EventHandlers

        /// <summary>
        /// Selecting the item on the preview (tunnelling) event means it becomes selected even when
        /// a child element inside it handles the mouse-down.
        /// </summary>
        private void ItemOnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            ListBoxItem listBoxItem = sender as ListBoxItem;
            if (listBoxItem != null)
            {
                listBoxItem.IsSelected = true;
            }
        }

        /// <summary>
        /// Unregistering before registering keeps the storager's ScanImage entry tied to the
        /// current context; setting DataContext to null leaves the category unregistered.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue != null)
            {
                DisplayPluginImageStorager.Instance.Unregister(ImageCategories.ScanImage);
            }
            if (e.NewValue != null)
            {
                // The template gets the new view model as its DataContext, so its bindings show
                // the same data as this panel.
                var template = new DisplayPluginImageTemplate() { DataContext = e.NewValue };
                DisplayPluginImageStorager.Instance.Register(ImageCategories.ScanImage, template);
            }
        }

        /// <summary>
        /// 导出Excel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnExportResult(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only the view model and its Results are checked here; any exception thrown
                // further down is caught and logged by the outer catch.
                var viewModel = this.DataContext as ThirdDicomMultiDisplayPanelViewModel;
                if (viewModel != null && viewModel != null && viewModel.ActiveDisplayer.DicomResults.Results != null)
                {
                    SaveFileDialog saveFileDialog = new SaveFileDialog()
                    {
                        Filter = TranslateHelper.Translate("ExportExcelDialogFilter"),
                        FileName = "Measure_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".xls"
                    };
                    if (saveFileDialog.ShowDialog() == true)
                    {
                        IWorkbook workbook = null;
                        // The extension picks the workbook format: .xlsx gives XSSF, .xls gives
                        // HSSF, and any other extension returns without writing a file.
                        var ext = Path.GetExtension(saveFileDialog.FileName)?.ToLower();
                        if (ext == ".xlsx")
                        {
                            workbook = new XSSFWorkbook();
                        }
                        else if (ext == ".xls")
                        {
                            workbook = new HSSFWorkbook();
                        }
                        else
                        {
                            return;
                        }
                        var sheet = workbook.CreateSheet("Sheet1");
                        if (sheet == null)
                        {
                            Logger.WriteLineError("Create measure excel failed.");
                            return;
                        }
                        var result = viewModel.ActiveDisplayer.DicomResults.Results.ResultsInFetus;
                        {
                            int count = 0;
                            // Writes one row per result, starting at row 0, with no header row:
                            // column 0 holds the index, column 1 the brief name, and column 2 the
                            // value and unit joined as text, for example "12.5" and "mm" become
                            // "12.5mm".
                            foreach (var r in result)
                            {
                                var row = sheet.CreateRow(count);
                                var indexCell = row.CreateCell(0);
                                var briefName = row.CreateCell(1);
                                var valueCell = row.CreateCell(2);
                                indexCell.SetCellValue(r.IndexInResults);
                                briefName.SetCellValue(r.DisplayBriefName);
                                valueCell.SetCellValue(r.DisplayValue + r.DisplayMeasureUnit);
                                count++;
                            }
                        }
                        // Columns 0 to 5 are sized even though only the first three hold data.
                        for (int counl = 0; counl <= 5; counl++)
                        {
                            sheet.AutoSizeColumn(counl);
                        }
                        //根据是否能拿到第一行数据来循环每一个单元格，拿到每一列的最长字符长度，
                        //使用GetColumnWidth设置每一列的应有的宽度
                        for (int n = 0; n <= 5; n++)
                        {
                            // GetColumnWidth is in 1/256ths of a character width, so dividing by
                            // 256 gives the auto-sized width in characters as the starting
                            // minimum.
                            int k = sheet.GetColumnWidth(n) / 256;
                            // The loop starts at row 1, so the first result row never widens a
                            // column; a missing row is created so that GetCell can be called on
                            // it.
                            for (int l = 1; l <= sheet.LastRowNum; l++)
                            {
                                IRow currentRow;
                                if (sheet.GetRow(l) == null)
                                {
                                    currentRow = sheet.CreateRow(l);
                                }
                                else
                                {
                                    currentRow = sheet.GetRow(l);
                                }

                                if (currentRow.GetCell(n) != null)
                                {
                                    var currentCell = currentRow.GetCell(n);
                                    // Width is counted in bytes under the system default encoding,
                                    // so multibyte characters count wider; for example, a 6-byte
                                    // "12.5mm" against an auto-sized width of 4 raises k to 6, and
                                    // the width becomes 1536.
                                    int length = Encoding.Default.GetBytes(currentCell.ToString()).Length;
                                    if (k < length)
                                    {
                                        k = length;
                                    }
                                }
                            }

                            sheet.SetColumnWidth(n, k * 256);
                        }

                        try
                        {
                            // FileMode.Create overwrites an existing file; a write failure is
                            // logged here and the dialog path simply ends.
                            using (FileStream stream = new FileStream(saveFileDialog.FileName, FileMode.Create))
                            {
                                workbook.Write(stream);
                            }
                        }
                        catch (System.Exception exception)
                        {
                            Logger.WriteLineError($"Create measure excel failed {exception}");
                        }
                    }
                }
            }
            catch (System.Exception exception)
            {
                Logger.WriteLineError($"Export measure excel failed {exception}");
            }
        }
        #endregion

        private void DisplayArea_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape leaves full screen; this also works when the panel is not in full screen,
            // because ExitFullScreen only resets the layout.
            if (e.KeyStates == Keyboard.GetKeyStates(Key.Escape))
            {
                ExitFullScreen();
            }
        }

        #region FullScrenn

        private void FullScreenButton_Click(object sender, RoutedEventArgs e)
        {
            EnterFullScreen();
        }

        private void ExitFullScreenButton_Click(object sender, RoutedEventArgs e)
        {
            ExitFullScreen();
        }

        private void EnterFullScreen()
        {
            // The window is matched by its runtime type name, so a rename of that class makes the
            // lookup return null, and only the local layout changes.
            var windowQL = FindParent(this, "AlsarenDisplayWindow");
            if (windowQL != null)
            {
                // The method is looked up by name through reflection; if the window has no such
                // method, the ?. skips the call.
                windowQL.GetType().GetMethod("ToFullScreenMode")
                    ?.Invoke(windowQL, new object[0]);
            }

            ExitFullScreenButton.Visibility = Visibility.Visible;
            MeasureGrid.Visibility = Visibility.Collapsed;
            TopBarGrid.Visibility = Visibility.Collapsed;
            ImageAdjusterArea.Visibility = Visibility.Collapsed;
            PlayerArea.Visibility = Visibility.Collapsed;


            // Moving DisplayArea to cell 0,0 with a span of 3 in both directions makes it cover
            // the whole three-by-three grid while the other areas are collapsed.
            DisplayArea.SetValue(Grid.ColumnProperty, 0);
            DisplayArea.SetValue(Grid.ColumnSpanProperty, 3);
            DisplayArea.SetValue(Grid.RowProperty, 0);
            DisplayArea.SetValue(Grid.RowSpanProperty, 3);
            // Focus is needed so that DisplayArea_KeyDown receives the Escape key.
            DisplayArea.Focus();
        }

        private void ExitFullScreen()
        {
            var windowQL = FindParent(this, "AlsarenDisplayWindow");
            if (windowQL != null)
            {
                windowQL.GetType().GetMethod("ToNormalScreenMode")
                    ?.Invoke(windowQL, new object[0]);
            }

            MeasureGrid.Visibility = Visibility.Visible;
            TopBarGrid.Visibility = Visibility.Visible;
            ImageAdjusterArea.Visibility = Visibility.Visible;
            PlayerArea.Visibility = Visibility.Visible;

            // Restores DisplayArea to the centre cell 1,1 with single spans, undoing the values
            // set by EnterFullScreen.
            DisplayArea.SetValue(Grid.ColumnProperty, 1);
            DisplayArea.SetValue(Grid.ColumnSpanProperty, 1);
            DisplayArea.SetValue(Grid.RowProperty, 1);
            DisplayArea.SetValue(Grid.RowSpanProperty, 1);

            ExitFullScreenButton.Visibility = Visibility.Collapsed;

        }

        /// <summary>
        /// Walks up the visual tree from the child's parent and returns the first element whose
        /// short type name, without its namespace, equals parentTypeName; it returns null when the
        /// root is passed or when the child is null.
        /// </summary>
        private static FrameworkElement FindParent(DependencyObject child, string parentTypeName)
        {
            if (child == null)
            {
                return null;
            }
            FrameworkElement curPa = null;
            DependencyObject parent = VisualTreeHelper.GetParent(child);
            do
            {
                var frameworkElement = parent as FrameworkElement;
                if (frameworkElement.GetType().Name.ToString() == parentTypeName)
                {
                    curPa = frameworkElement;
                    break;
                }
                parent = VisualTreeHelper.GetParent(parent);
            } while (parent != null);
            return curPa;
        }

        /// <summary>
        /// Copies the ImageSharpness text into the matching score on ScrorePageViewModel when the
        /// element's Focusable value changes, and assigns it only when the text differs; the four
        /// handlers below repeat this for their own fields.
        /// </summary>
        private void ImageSharpness_FocusableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var viewModel = this.DataContext as ThirdDicomMultiDisplayPanelViewModel;
            if (viewModel != null)
            {
                if (viewModel.ScrorePageViewModel.ImageSharpnessScore != ImageSharpness.Text)
                {
                    viewModel.ScrorePageViewModel.ImageSharpnessScore = ImageSharpness.Text;
                }


            }
        }

        /// <summary>
        /// Same pattern as above, for ImageMarker and ImageMarkerScore.
        /// </summary>
        private void ImageMarker_FocusableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var viewModel = this.DataContext as ThirdDicomMultiDisplayPanelViewModel;
            if (viewModel != null)
            {
                if (viewModel.ScrorePageViewModel.ImageMarkerScore != ImageMarker.Text)
                {
                    viewModel.ScrorePageViewModel.ImageMarkerScore = ImageMarker.Text;
                }


            }
        }

        private void ImageBodyMark_FocusableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var viewModel = this.DataContext as ThirdDicomMultiDisplayPanelViewModel;
            if (viewModel != null)
            {
                if (viewModel.ScrorePageViewModel.ImageBodyMarkScore != ImageBodyMark.Text)
                {
                    viewModel.ScrorePageViewModel.ImageBodyMarkScore = ImageBodyMark.Text;
                }


            }
        }

        private void CenterImage_FocusableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var viewModel = this.DataContext as ThirdDicomMultiDisplayPanelViewModel;
            if (viewModel != null)
            {
                if (viewModel.ScrorePageViewModel.CenterImageScore != CenterImage.Text)
                {
                    viewModel.ScrorePageViewModel.CenterImageScore = CenterImage.Text;
                }


            }
        }

        /// <summary>
        /// Same pattern as above, for PositiveLesionMeasurement and its score.
        /// </summary>
        private void PositiveLesionMeasurement_FocusableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var viewModel = this.DataContext as ThirdDicomMultiDisplayPanelViewModel;
            if (viewModel != null)
            {
                if (viewModel.ScrorePageViewModel.PositiveLesionMeasurementScore != PositiveLesionMeasurement.Text)
                {
                    viewModel.ScrorePageViewModel.PositiveLesionMeasurementScore = PositiveLesionMeasurement.Text;
                }


            }
        }
        #endregion
    }
}

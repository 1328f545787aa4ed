/*
 * Code-behind for the measurement menu. Pressing on a list item selects it. The export handler
 * writes the active displayer's fetal results to an Excel file that the user picks. The file's
 * extension chooses the workbook format. Each result becomes one row, and the first six columns
 * are sized to fit their text. Failures while saving are logged by an inner catch, and failures
 * anywhere else by an outer catch, so no exception reaches the caller.
 */
using DicomDisplayPlugin.ViewModels;
using DicomDisplayPlugin.ViewModels.DicomMeasure.Areas;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Microsoft.Win32;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;

namespace DicomDisplayPlugin.View.DicomDisplayer.Measure
{
    /// <summary>
    /// DicomMenusView.xaml 的交互逻辑
    /// </summary>
    public partial class DicomMenusView
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public DicomMenusView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// ListBoxItem 按下消息处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ItemOnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is ListBoxItem item)
            {
                // Selecting on the preview event makes an item selected as soon as the pointer
                // goes down, before any child control handles the press.
                item.IsSelected = true;
            }
        }

        /// <summary>
        /// export button OnExportResult
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnExportResult(object sender, RoutedEventArgs e)
        {
            try
            {
                // The panel view model is reached through the menu view model's AncesterViewModel.
                // If either cast fails, the export does nothing.
                var displayPanelViewModel =
                    (DataContext as DicomMenusViewModel)?.AncesterViewModel as ThirdDicomMultiDisplayPanelViewModel;
                if (displayPanelViewModel != null && displayPanelViewModel?.ActiveDisplayer.DicomResults.Results != null)
                {
                    // The suggested file name uses a timestamp down to the second and the .xls
                    // extension.
                    SaveFileDialog saveFileDialog = new SaveFileDialog()
                    {
                        Filter = TranslateHelper.Translate("ExportExcelDialogFilter"),
                        FileName = $"Worksheet_{DateTime.Now.ToString("yyyyMMddHHmmss")}.xls"
                    };
                    if (saveFileDialog.ShowDialog() == true)
                    {
                        IWorkbook workbook;
                        // The extension is compared in lower case. ".xlsx" gives an XSSF workbook
                        // and ".xls" an HSSF workbook; any other extension returns without writing
                        // a file.
                        var extension = Path.GetExtension(saveFileDialog.FileName).ToLower();
                        if (extension == ".xlsx")
                        {
                            workbook = new XSSFWorkbook();
                        }
                        else
                        {
                            if (extension == ".xls")
                            {
                                workbook = new HSSFWorkbook();
                            }
                            else
                            {
                                return;
                            }
                        }

                        var sheet = workbook.CreateSheet("Sheet1");
                        if (sheet == null)
                        {
                            Logger.WriteLineError("Create measure excel failed.");
                            return;
                        }

                        // Rows start at index 0. Each row holds the result's index, its brief
                        // name, and its value joined to its unit.
                        int count = 0;
                        foreach (var item in displayPanelViewModel.ActiveDisplayer.DicomResults.Results.ResultsInFetus)
                        {
                            var row = sheet.CreateRow(count);
                            var cellIndex = row.CreateCell(0);
                            var cellItem = row.CreateCell(1);
                            var cellValue = row.CreateCell(2);
                            cellIndex.SetCellValue(item.IndexInResults);
                            cellItem.SetCellValue(item.DisplayBriefName);
                            cellValue.SetCellValue(item.DisplayValue + item.DisplayMeasureUnit);
                            count++;
                        }

                        // 设置自动列大小
                        for (int columnNum = 0; columnNum <= 5; columnNum++)
                        {
                            // Columns 0 through 5 are auto-sized, although only columns 0 to 2 get
                            // values.
                            sheet.AutoSizeColumn(columnNum);
                        }

                        // 保证文字不会被截取
                        for (int columnNum = 0; columnNum <= 5; columnNum++)
                        {
                            // Column widths are stored in 1/256ths of a character, so the width is
                            // converted to characters before it is compared with text lengths.
                            int columnWidth = sheet.GetColumnWidth(columnNum) / 256; //字节长度
                            // The scan starts at row 1, so the first result row does not count
                            // toward the widened width.
                            for (int rowNum = 1; rowNum <= sheet.LastRowNum; rowNum++) //从指定行遍历
                            {
                                IRow currentRow;
                                // Any missing row in the range is created empty, so GetCell can be
                                // called on it.
                                if (sheet.GetRow(rowNum) == null)
                                {
                                    currentRow = sheet.CreateRow(rowNum);
                                }
                                else
                                {
                                    currentRow = sheet.GetRow(rowNum);
                                }

                                if (currentRow.GetCell(columnNum) != null)
                                {
                                    ICell currentCell = currentRow.GetCell(columnNum);
                                    // The length is counted in bytes of the system default
                                    // encoding. Characters that take more than one byte in that
                                    // encoding widen the column more than single-byte ones.
                                    int length = System.Text.Encoding.Default.GetBytes(currentCell.ToString()).Length;
                                    if (columnWidth < length)
                                    {
                                        columnWidth = length;
                                    }
                                }
                            }

                            // The width is set back in 1/256ths of a character. It is the larger
                            // of the auto-sized width and the longest cell found.
                            sheet.SetColumnWidth(columnNum, columnWidth * 256);
                        }

                        try
                        {
                            // FileMode.Create replaces an existing file of the same name.
                            using (var fileStream = new FileStream(saveFileDialog.FileName, FileMode.Create))
                            {
                                workbook.Write(fileStream);
                            }
                        }
                        catch (Exception saveException)
                        {
                            Logger.WriteLineError(String.Format("Create measure excel failed {0}", saveException));
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.WriteLineError(String.Format("Export measure excel failed {0}", exception));
            }
        }
    }
}

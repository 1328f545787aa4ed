/*
 * Converts report-template tables, line shapes, image lists and atlas elements into Syncfusion
 * DocIO Word tables that are appended to a given text body. Generate first drops template rows
 * whose content is only hidden nested tables, then builds the Word grid, applies merges, colours
 * and borders per cell and fills each cell, recursing for visible nested tables and image lists.
 * Image lists and atlases share one pipeline: AddImageListTable creates the outer grid,
 * InflateImageListTable or DeflateImageListTable sizes it and puts a one-cell inner table in every
 * cell, and AddImageListValues places pictures in those inner cells, so the steps must run in that
 * order. The width scale factor is kept in a static field that every Generate call overwrites and
 * the other generators read.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Syncfusion.DocIO.DLS;
using Alsaren.miviVel.Report.Interfaces;
using Alsaren.miviVel.Report.Models;

// ReSharper disable once CheckNamespace
namespace Alsaren.miviVel.ReportGenerator
{
    public static class TableGenerater
    {
        /// <summary>
        /// Shared by every method in this class and set only by Generate, so line, image-list and
        /// nested-table widths use the ratio from the most recent Generate call; before any call it
        /// holds the float default 0.
        /// </summary>
        private static float _widthZoomRatio;

        /// <summary>
        /// Nested tables in a cell reach this method again through SetTableCell with the same
        /// ratio, so one ratio covers the whole table tree.
        /// </summary>
        public static void Generate(ReportInfo reportInfo, RTTable table, WTextBody wordTextBody, float widthZoomRatio = 1.0f)
        {
            _widthZoomRatio = widthZoomRatio;

            // Covers only tables that sit directly in this table's cells; deeper tables get their
            // own dictionary when Generate recurses into them. ToDictionary throws if one table
            // instance shows up in two cells.
            var validDictionary = table.Cells
                .SelectMany(x => x.Value.Blocks)
                .OfType<RTTable>()
                .ToDictionary(x => x, x => x.IsVisibleIn(reportInfo));
            // Rows are visited from the highest index down, so deleting a row never shifts the
            // index of a row still waiting to be checked. For example, with rows 0 to 3, deleting
            // row 3 and then row 1 leaves rows 0 and 2 where the loop expects them.
            var cellsOfRows = table.Cells.GroupBy(x => x.Key.Row, x => x.Value).OrderByDescending(x => x.Key).ToArray();
            var document = table.GetReportTemplateDocument();
            var isInHeader = EntityHelper.IsInHeader(wordTextBody);
            foreach (var rowCells in cellsOfRows)
            {
                var blocks = rowCells.SelectMany(x => x.Blocks).ToArray();

                // A row with no blocks at all is kept; only rows whose content is entirely hidden
                // nested tables are removed.
                if (blocks.Length == 0)
                {
                    continue;
                }

                // A row that also holds a paragraph or a visible table fails this test and stays.
                if (blocks.All(x => x is RTTable t && !validDictionary[t]))
                {
                    var rowNum = rowCells.Key;
                    // When the table sits in a header, the header height shrinks by the removed
                    // row's set height, so the header keeps matching the rows that remain; a row
                    // of auto height leaves it as it is.
                    if (document.HeaderHeight.HasValue && isInHeader && !double.IsNaN(table.RowDefinitions[rowNum].Height))
                    {
                        document.HeaderHeight -= (float)table.RowDefinitions[rowNum].Height;
                    }

                    table.DeleteSelectedRow(rowNum);
                }
            }

            // If every row was removed, or the template has no columns, no Word table is added to
            // the body.
            if (table.RowDefinitions.Count <= 0 || table.ColumnDefinitions.Count <= 0)
            {
                return;
            }

            var wordTable = wordTextBody.AddTable();
            // The grid is sized from the definitions left after the deletions above, so cell keys
            // are read against the reduced row set.
            InitializeTable(table, wordTable);
            // When the table is not the last block of its parent body, its paragraphs are kept
            // together and with the next block, so the table is not split from what follows it.
            if (table != (table.Parent as IReportTemplateBody)?.Blocks?.Last())
            {
                wordTable.GetStyle().ParagraphFormat.KeepFollow = true;
                wordTable.GetStyle().ParagraphFormat.Keep = true;
            }

            wordTable.TableFormat.IsBreakAcrossPages = table.AllowBreakAcrossPages;
            // Table-level borders are switched off; every visible line comes from the per-cell
            // borders that MergeCell sets.
            wordTable.TableFormat.Borders.BorderType = BorderStyle.None;
            SetTableAlignment(table.HorizontalAlignment, wordTable);

            // Merging and formatting run before the content is written, and MergeCell colours and
            // borders every cell a span covers, not just the anchor cell.
            foreach (var cell in table.Cells)
            {
                MergeCell(wordTable, cell.Key, table);
                var wordCell = wordTable.Rows[cell.Key.Row].Cells[cell.Key.Column];
                SetTableCell(reportInfo, wordCell, cell.Value, validDictionary);
            }

            if (table != (table.Parent as IReportTemplateBody)?.Blocks?.Last())
            {
                //將表格後強插入一個空白段落，避免一頁最後一個元素是表格時，因為kneep間距問題造成無法自動換頁
                wordTextBody.AddParagraph().BreakCharacterFormat.FontSize = 0;
            }
        }

        /// <summary>
        /// Draws a horizontal line as a two-row, one-column borderless table whose first row
        /// carries the line as its bottom border.
        /// </summary>
        public static void GenerateTableLine(WTextBody wordTextBody, Line line)
        {
            var wordTable = wordTextBody.AddTable();
            if (line.Parent is Paragraph paragraph)
            {
                SetTableAlignment(paragraph.HorizontalAlignment, wordTable);
            }

            wordTable.ResetCells(2, 1);
            wordTable.TableFormat.Borders.BorderType = BorderStyle.None;

            var row0 = wordTable.Rows[0].Cells[0];
            var row1 = wordTable.Rows[1].Cells[0];
            // The default empty paragraphs are removed so the cells take no height from text.
            row0.ChildEntities.Clear();
            row1.ChildEntities.Clear();

            wordTable.Rows[0].Cells[0].CellFormat.Borders.Bottom.LineWidth = (float)line.Thickness;
            // With InvertColor each RGB channel is mirrored, so a stroke of (200, 30, 0) becomes
            // (55, 225, 255); the alpha channel is not carried over.
            wordTable.Rows[0].Cells[0].CellFormat.Borders.Bottom.Color = line.GetReportTemplateDocument().InvertColor ?
                Color.FromArgb(255 - line.Stroke.R, 255 - line.Stroke.G, 255 - line.Stroke.B) : Color.FromArgb(line.Stroke.R, line.Stroke.G, line.Stroke.B);

            // The scale factor comes from the last Generate call, not from a parameter.
            wordTable.Rows[0].Cells[0].Width = (float)line.Width * _widthZoomRatio;
            wordTable.Rows[1].Cells[0].Width = (float)line.Width * _widthZoomRatio;

            // Row 0 is fixed at 4 points and ends in the line; row 1 is 4 points plus the line
            // thickness, which gives the line room below it. A thickness of 2 gives rows of 4 and
            // 6.
            wordTable.Rows[0].Height = 4;
            wordTable.Rows[0].HeightType = TableRowHeightType.Exactly;
            wordTable.Rows[1].Height = (float)(4 + line.Thickness);
            wordTable.Rows[1].HeightType = TableRowHeightType.Exactly;

            SetBorderType(wordTable.Rows[0].Cells[0].CellFormat.Borders.Bottom, line.BorderStyle);
        }

        /// <summary>
        /// Returns without adding anything unless the element's tag maps to an
        /// ImageListElementValue in the report values.
        /// </summary>
        public static void GenerateInputImageList(ReportInfo reportInfo, InputImageList inputImageList, WTextBody wordTextBody, bool showImageIndex=false)
        {
            if (inputImageList.Tag == null || !reportInfo.ElementValues.ContainsKey(inputImageList.Tag) ||
                !(reportInfo.ElementValues[inputImageList.Tag] is ImageListElementValue elementValue))
            {
                return;
            }

            var column = inputImageList.Column;
            var count = elementValue.Value.Count();
            // Rows are counted by rounding up, so 7 images in 3 columns give 7 / 3 = 2 with
            // remainder 1, hence 3 rows. With no images the count is 0 and nothing is added.
            var rowsNum = count / column;
            if (count % column != 0)
            {
                rowsNum++;
            }

            if (rowsNum <= 0)
            {
                return;
            }

            var wordTable = AddImageListTable(inputImageList, wordTextBody, rowsNum);
            // Both image sizes are scaled by the width ratio, so the aspect ratio set in the
            // template is kept.
            double width = inputImageList.ImageWidth * _widthZoomRatio, height = inputImageList.ImageHeight * _widthZoomRatio;
            InflateImageListTable(inputImageList, wordTable, ref width, ref height);
            AddImageListValues(wordTable, elementValue.Value.ToArray(), width, height, inputImageList.TransparentBackground, showImageIndex);
        }

        /// <summary>
        /// Builds the outer grid of an image list: rowsNum rows by element.Column columns, no
        /// padding, no borders and no absolute position, aligned as the element says.
        /// </summary>
        public static IWTable AddImageListTable(IInputImageListElement element, WTextBody container, int rowsNum)
        {
            var wordTable = container.AddTable();
            wordTable.TableFormat.Paddings.All = 0;
            SetTableAlignment(element.HorizontalAlignment, wordTable);

            wordTable.RemoveAbsPosition();
            wordTable.TableFormat.Borders.BorderType = BorderStyle.None;
            wordTable.ResetCells(rowsNum, element.Column);
            return wordTable;
        }

        /// <summary>
        /// Enlarges the requested image size by gap and border allowances, then shrinks both the
        /// outer size and the image size (passed back through the ref parameters) so the outer size
        /// fits the cell width and the page height.
        /// </summary>
        public static void InflateImageListTable(IInputImageListElement element, IWTable table, ref double innerWidth, ref double innerHeight)
        {
            // The available width is read from the table's last cell after ResetCells, so every
            // column is assumed to have that width.
            var cellWidth = table.LastCell.Width;
            var document = element.GetReportTemplateDocument();
            // Border thickness of every enclosing template cell reduces the room left, along with
            // a fixed 10-point allowance below the page client height.
            var borderWidthSum = element.GetLogicalAncestry().OfType<RTCell>().Sum(x => x.Borders.Top.Thickness + x.Borders.Bottom.Thickness);
            var maxImageHeight = document.GetPageClientHeight() - 10 - borderWidthSum;

            var width = innerWidth;
            var height = innerHeight;
            if (element.HasGap)
            {
                table.TableFormat.CellSpacing = 1.5f;
                // With 1.5-point cell spacing, each column gets an extra share of 3 × (Column + 1)
                // / Column; for 3 columns that is 3 × 4 / 3 = 4 points.
                width += 3 * ((element.Column + 1) / (double)element.Column);
            }

            if (element.HasImageBorder)
            {
                // The image border adds 7 points in each direction around the picture.
                width += 7;
                height += 7;
            }

            // The outer and inner sizes shrink by the same excess, so gap and border allowances
            // stay intact. For example, a cell width of 100 with a requested width of 120 and no
            // gap or border gives an excess of 20, so both become 100.
            var deflateWidth = width - cellWidth;
            if (deflateWidth > 0)
            {
                innerWidth = innerWidth - deflateWidth;
                width -= deflateWidth;
            }

            // Height is checked against the page limit instead of the cell, so one row of images
            // never runs taller than a page.
            var deflateHeight = height - maxImageHeight;
            if (deflateHeight > 0)
            {
                innerHeight = innerHeight - deflateHeight;
                height -= deflateHeight;
            }

            AddImageListInnerTable(element, table, width, height, innerWidth, innerHeight);
        }

        /// <summary>
        /// Gives every outer cell the outer size and optional border, then replaces its content
        /// with a centred one-cell inner table of the inner size; AddImageListValues later reads
        /// the picture cell as the last cell of that inner table.
        /// </summary>
        private static void AddImageListInnerTable(IInputImageListElement element, IWTable table, double width, double height, double innerWidth, double innerHeight)
        {
            foreach (WTableRow row in table.Rows)
            {
                row.Height = (float)height;
                foreach (WTableCell cell in row.Cells)
                {
                    cell.CellFormat.VerticalAlignment = VerticalAlignment.Middle;
                    cell.Width = (float)width;
                    if (element.HasImageBorder)
                    {
                        cell.CellFormat.Borders.BorderType = BorderStyle.Single;
                        cell.CellFormat.Borders.LineWidth = 1;
                        cell.CellFormat.Borders.Color = Color.FromArgb(InputImage.ImageBorderColor.A ,
                            InputImage.ImageBorderColor.R, InputImage.ImageBorderColor.G, InputImage.ImageBorderColor.B);
                    }

                    // Clearing first makes the inner table the cell's first child entity, which
                    // AddImageListValues depends on.
                    cell.ChildEntities.Clear();
                    var tabInCell = cell.AddTable();
                    tabInCell.TableFormat.Paddings.All = 0;
                    tabInCell.RemoveAbsPosition();
                    tabInCell.TableFormat.Borders.BorderType = BorderStyle.None;
                    tabInCell.TableFormat.HorizontalAlignment = RowAlignment.Center;
                    tabInCell.ResetCells(1, 1);
                    tabInCell.FirstRow.Height = (float)innerHeight;
                    tabInCell.LastCell.Width = (float)innerWidth;
                    tabInCell.LastCell.CellFormat.VerticalAlignment = VerticalAlignment.Middle;
                }
            }
        }

        /// <summary>
        /// Fills cells row by row, so value k goes to row k / colNum and column k % colNum. With 3
        /// columns, value 4 lands in row 1, column 1.
        /// </summary>
        public static void AddImageListValues(
            Syncfusion.DocIO.DLS.IWTable table,
            IImageElementValue[] values,
            double width,
            double height,
            bool transparentBackground,
            bool showImageIndex = false,
            ElementTag elementTag = null)
        {
            // The column count is taken from the first row, so every row is assumed to have the
            // same number of cells.
            var colNum = table.Rows[0].Cells.Count;
            var totalNum = 1;

            for (var i = 0; i < table.Rows.Count; i++)
            {
                for (var j = 0; j < colNum; j++)
                {
                    var valuesIndex = i * colNum + j;
                    // Cells past the last value keep their place in the grid but lose the image
                    // border set by AddImageListInnerTable.
                    if (valuesIndex >= values.Length)
                    {
                        var removeExceptionCell = table.Rows[i].Cells[j];
                        removeExceptionCell.CellFormat.Borders.BorderType = BorderStyle.None;
                        removeExceptionCell.CellFormat.Borders.LineWidth = 0;
                        continue;
                    }

                    byte[] bytes = null;

                    // Only file and buffer values yield bytes; any other value type, or a file
                    // value with no buffer, leaves its cell empty.
                    switch (values[valuesIndex])
                    {
                        case FileImageValue fileImageValue:
                            bytes = fileImageValue.ImageBuffer?.GetBytes();
                            break;
                        case BufferImageValue bufferImageValue:
                            bytes = bufferImageValue.Value;
                            break;
                    }

                    if (bytes != null)
                    {
                        // The picture goes into the inner table created by AddImageListInnerTable,
                        // not into the outer cell.
                        var cell = ((IWTable)table.Rows[i].Cells[j].ChildEntities.FirstItem).LastCell;
                        if (!transparentBackground)
                        {
                            cell.CellFormat.BackColor = Color.Black; //除透明背景要換成黑底，其他情況會透出背後表格的底
                        }

                        //在影像上畫上index
                        if (showImageIndex)
                        {
                            var imageWithIndex = GetImageBytesWithIndex(bytes, totalNum, width, height);
                            //在影像上畫上index 結束
                            AddImageListValue(cell, imageWithIndex, width, height, elementTag);
                            // The printed index counts only images that were actually placed, so a
                            // value without bytes does not use up a number.
                            totalNum++;
                        }
                        else
                        {
                            AddImageListValue(cell, bytes, width, height, elementTag);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws the image letterboxed on a black canvas three times the target size, writes the
        /// index in the top-left corner and returns the result as JPEG bytes. If decoding or
        /// drawing throws, the exception is caught and an empty array is returned.
        /// </summary>
        private static byte[] GetImageBytesWithIndex(byte[] imgBytes, int index, double width, double height)
        {
            byte[] destinyByteArray = new byte[0];
            try
            {
                using (MemoryStream mem = new MemoryStream(imgBytes))
                using(Bitmap img = new Bitmap(mem))
                {
                    int ratio = 3;
                    using (Bitmap btmp = new Bitmap((int)width * ratio, (int)height * ratio))
                    {
                        Graphics g = Graphics.FromImage(btmp);
                        g.FillRectangle(Brushes.Black, 0, 0, btmp.Width, btmp.Height);

                        // For a 160 × 120 target and a square image the canvas is 480 × 360; since
                        // 160 / 120 = 1.33 is greater than 1, the image is drawn 360 wide with a
                        // 60-pixel offset on each side.
                        float imgRatio = (float)img.Width / img.Height;
                        if (width / height > imgRatio)
                        {
                            int newWidth = (int)(height * imgRatio) * ratio;
                            int xOffset = (btmp.Width - newWidth) / 2;
                            var dest = new Rectangle(xOffset, 0, newWidth, btmp.Height);
                            g.DrawImage(img, dest);
                        }
                        else
                        {
                            // The scaled dimension is truncated to an integer before being
                            // multiplied by three, so the centring offset can be off by a pixel or
                            // two.
                            int newHeight = (int)(width / imgRatio) * ratio;
                            int yOffset = (btmp.Height - newHeight) / 2;
                            var dest = new Rectangle(0, yOffset, btmp.Width, newHeight);
                            g.DrawImage(img, dest);
                        }

                        // The canvas-to-target ratio is 3, so the font size is 3 × 0.6 × 14 =
                        // 25.2, rounded to 25; the size of the index follows the canvas scale, not
                        // the image content.
                        var size = Math.Round(btmp.Height / height * 0.6 * 14);
                        using (var fnt = new Font("Arial", (int)size))
                        using(var brush = new SolidBrush(Color.SkyBlue))
                        {
                            g.DrawString(index.ToString(), fnt, brush, new PointF(0, 0));

                            using (MemoryStream destMem = new MemoryStream())
                            {
                                btmp.Save(destMem, System.Drawing.Imaging.ImageFormat.Jpeg);
                                destinyByteArray = destMem.ToArray();
                            }
                        }
                    }
                }
            }
            catch(Exception)
            {

            }

            return destinyByteArray;
        }

        /// <summary>
        /// Fits the picture inside width × height while keeping its aspect ratio, then appends it
        /// in a new paragraph. The append sits in finally, so it also runs after the early return
        /// and after an exception thrown while reading the image.
        /// </summary>
        private static void AddImageListValue(WTableCell cell, byte[] bytes, double width, double height, ElementTag elementTag = null)
        {
            try
            {
                var imgRatio = 0f;
                using (var mem = new MemoryStream(bytes))
                {
                    var img = Image.FromStream(mem);
                    imgRatio = (float)img.Width / img.Height;
                }

                // A 160 × 120 box and an image with ratio 2 give 1.33 < 2, so the height becomes
                // 160 / 2 = 80 and the picture is 160 × 80. A taller image instead sets the width
                // from the height and returns, and finally then uses that new width.
                if (width / height > imgRatio)
                {
                    width = (float)(height * imgRatio);
                    return;
                }

                height = (float)(width / imgRatio);
            }
            finally
            {
                var paragraph = cell.AddParagraph();

                // Digital signature images are left-aligned with a 3-point indent; every other
                // image is centred.
                if (elementTag != null && elementTag.Equals(ElementTag.DigitalSignature))
                {
                    paragraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Left;
                    paragraph.ParagraphFormat.LeftIndent = 3;
                }
                else
                {
                    paragraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;
                }

                var picture = paragraph.AppendPicture(bytes);
                picture.Width = (float)width;
                picture.Height = (float)height;
            }
        }

        /// <summary>
        /// Splits the images into pages of Row × Column cells. The first page goes into the given
        /// body and each later page into a newly added section, and every page holds a full
        /// Row-line grid.
        /// </summary>
        public static void GenerateAtlasElement(ReportInfo reportInfo, AtlasElement atlasElement, WTextBody wordTextBody, ReportWordDocument wordDocument)
        {
            if (atlasElement.Tag != null && reportInfo.ElementValues.ContainsKey(atlasElement.Tag) &&
                reportInfo.ElementValues[atlasElement.Tag] is ImageListElementValue elementValue &&
                elementValue.Value.Any())
            {
                var totalImgs = elementValue.Value.Count();
                var totalPages = 1;
                var column = atlasElement.Column;
                var row = atlasElement.Row;
                var imgsPerPage = row * column;

                if (imgsPerPage > 0)
                {
                    // The page count is rounded up, so 10 images on a 2 × 2 layout give 10 / 4 = 2
                    // plus 1 for the remainder, hence 3 pages. When Row × Column is 0, the count
                    // stays at 1.
                    var quotient = totalImgs / imgsPerPage;
                    var remainder = totalImgs % imgsPerPage > 0 ? 1 : 0;
                    totalPages = quotient + remainder;
                }

                double cellWidth = 0, cellHeight = 0;
                // The cell size is worked out once from the page client area and reused for every
                // page.
                CalcAcutalCellWidth(reportInfo, atlasElement, ref cellWidth, ref cellHeight);

                for (var currentPage = 0; currentPage < totalPages; currentPage++)
                {
                    var body = currentPage == 0 ? wordTextBody : wordDocument.AddSection().Body;
                    var table = AddImageListTable(atlasElement, body, row);

                    DeflateImageListTable(atlasElement, table, cellWidth, cellHeight, out var innerWidth, out var innerHeight);
                    // Each page gets every image from its start onward; AddImageListValues stops
                    // at the grid's cell count, so the rest wait for later pages.
                    var values = elementValue.Value.Skip(currentPage * imgsPerPage).ToArray();
                    AddImageListValues(table, values, innerWidth, innerHeight, atlasElement.TransparentBackground);
                }
            }
        }

        /// <summary>
        /// Unlike InflateImageListTable, this keeps the outer width fixed and only subtracts gap
        /// and border allowances from the inner size. Height loses the row-gap total, plus 2 more
        /// points when image borders are on.
        /// </summary>
        private static void DeflateImageListTable(AtlasElement element, IWTable table, double width, double height, out double innerWidth, out double innerHeight)
        {
            innerWidth = width;
            innerHeight = height;
            if (element.HasGap)
            {
                table.TableFormat.CellSpacing = 1.5f;
                // For 2 columns the width allowance is 3 × 3 / 2 = 4.5 points; rows use the same
                // formula with Row.
                innerWidth = innerWidth - 3 * ((element.Column + 1) / (double)element.Column);
                var rowSpacingTotal = 3 * ((element.Row + 1) / (double)element.Row);
                innerHeight = innerHeight - rowSpacingTotal;
                height -= rowSpacingTotal;
            }

            if (element.HasImageBorder)
            {
                innerWidth = innerWidth - 7;
                innerHeight = innerHeight - 7;
                height -= 2;
            }

            AddImageListInnerTable(element, table, width, height, innerWidth, innerHeight);
        }

        /// <summary>
        /// Divides the page client area evenly among the cells, less 1 point each, and then fits a
        /// 4:3 box inside that share. For example, a 600 × 900 area with 2 columns and 3 rows gives
        /// 299 × 299, and since 299 / 299 = 1 is below 4 / 3, the cell becomes 299 wide by 224.25
        /// high.
        /// </summary>
        private static void CalcAcutalCellWidth(ReportInfo reportInfo, AtlasElement atlasElement, ref double cellWidth,
            ref double cellHeight)
        {
            var row = atlasElement.Row;
            var column = atlasElement.Column;

            var width = reportInfo.Template.GetPageClientWidth() / column - 1;
            var height = reportInfo.Template.GetPageClientHeight() / row - 1;

            var wRatio = width / height;
            var hRatio = 4.0 / 3.0;
            if (wRatio < hRatio)
            {
                cellWidth = width;
                cellHeight = width / hRatio;
            }
            else
            {
                cellWidth = height * hRatio;
                cellHeight = height;
            }
        }

        /// <summary>
        /// Any layout other than Left, Center or Right leaves the table's current alignment as it
        /// is.
        /// </summary>
        private static void SetTableAlignment(HorizontalLayout horizontalLayout, IWTable wordTable)
        {
            switch (horizontalLayout)
            {
                case HorizontalLayout.Left:
                    wordTable.TableFormat.HorizontalAlignment = RowAlignment.Left;
                    break;
                case HorizontalLayout.Center:
                    wordTable.TableFormat.HorizontalAlignment = RowAlignment.Center;
                    break;
                case HorizontalLayout.Right:
                    wordTable.TableFormat.HorizontalAlignment = RowAlignment.Right;
                    break;
            }
        }

        /// <summary>
        /// Creates the full rows × columns grid, then sets explicit sizes; a NaN width or height
        /// means auto, so the cell or row keeps the DocIO default.
        /// </summary>
        private static void InitializeTable(RTTable table, IWTable wordTable)
        {
            wordTable.TableFormat.Paddings.All = 0;
            wordTable.TableFormat.LeftIndent = (float)table.Margin.Left;
            var rows = table.RowDefinitions.Count;
            var columns = table.ColumnDefinitions.Count;
            wordTable.ResetCells(rows, columns);

            for (var i = 0; i < rows; i++)
            {
                for (var j = 0; j < columns; j++)
                {
                    if (!double.IsNaN(table.ColumnDefinitions[j].Width))
                    {
                        // Every column width is multiplied by the shared ratio, while row heights
                        // are not scaled.
                        wordTable.Rows[i].Cells[j].Width = (float)table.ColumnDefinitions[j].Width * _widthZoomRatio;
                    }
                }

                if (!double.IsNaN(table.RowDefinitions[i].Height))
                {
                    float height = (float)table.RowDefinitions[i].Height;
                    double tableMaxHeight = table.GetReportTemplateDocument().GetPageClientHeight();
                    // A fixed row height is capped at the page client height, so a row of 2000
                    // points on an 800-point page is set to 800.
                    wordTable.Rows[i].Height = height <= tableMaxHeight ? height : (float)tableMaxHeight;
                }
            }
        }

        /// <summary>
        /// Replaces the cell's default content with the rendered blocks in template order.
        /// Non-paragraph blocks also set the template cell and the block to left alignment, which
        /// changes the model objects themselves.
        /// </summary>
        private static void SetTableCell(ReportInfo reportInfo, WTableCell wordCell, ICell cell, Dictionary<RTTable, bool> validDictionary)
        {
            wordCell.ChildEntities.Clear();
            foreach (var block in cell.Blocks)
            {
                switch (block)
                {
                    case Paragraph paragraph:
                        ParagraphGenerater.Generate(reportInfo, paragraph, wordCell);
                        break;
                    default:
                        cell.HorizontalAlignment = HorizontalLayout.Left;
                        block.HorizontalAlignment = HorizontalLayout.Left;
                        // Hidden nested tables are skipped here; rows made up entirely of hidden
                        // tables were already removed in Generate.
                        if (block is RTTable table && validDictionary[table])
                        {
                            Generate(reportInfo, table, wordCell, _widthZoomRatio);
                        }
                        if (block is InputImageList inputImageList)
                        {
                            GenerateInputImageList(reportInfo, inputImageList, wordCell);
                        }
                        break;
                }
            }
            var allParagraphs = wordCell.ChildEntities.OfType<WParagraph>().ToArray();
            if (allParagraphs.Length != 0)
            {
                // Only the first paragraph's space before and the last paragraph's space after are
                // set to 3 points; a single paragraph gets both.
                allParagraphs.First().ParagraphFormat.BeforeSpacing = allParagraphs.Last().ParagraphFormat.AfterSpacing = 3.0f;
            }
        }

        /// <summary>
        /// Merges across the span in both directions, then copies the anchor cell's row height
        /// rule, background, vertical alignment and borders to every Word cell inside the span.
        /// </summary>
        private static void MergeCell(IWTable wordTable, CellPostion cellPostion, RTTable table)
        {
            if (cellPostion.ColumnSpan > 1)
            {
                // Horizontal merges run once per spanned row and vertical merges once per spanned
                // column, so a 2 × 2 span gets two of each.
                for (var i = 0; i < cellPostion.RowSpan; i++)
                {
                    wordTable.ApplyHorizontalMerge(cellPostion.Row + i, cellPostion.Column,
                        cellPostion.Column + cellPostion.ColumnSpan - 1);
                }
            }

            if (cellPostion.RowSpan > 1)
            {
                for (var i = 0; i < cellPostion.ColumnSpan; i++)
                {
                    wordTable.ApplyVerticalMerge(cellPostion.Column + i, cellPostion.Row,
                        cellPostion.Row + cellPostion.RowSpan - 1);
                }
            }

            var cell = table.GetCell(cellPostion.Row, cellPostion.Column);
            var invertColor = table.GetReportTemplateDocument().InvertColor;
            for (var i = cellPostion.Row; i < cellPostion.RowSpan + cellPostion.Row; i++)
            {
                // The height rule is set for each row the cell spans, and a later cell in the same
                // row overwrites it.
                wordTable.Rows[i].HeightType = cell.HeightType == WidthTypeEnum.Exactly ? TableRowHeightType.Exactly : TableRowHeightType.AtLeast;
                for (var j = cellPostion.Column; j < cellPostion.Column + cellPostion.ColumnSpan; j++)
                {
                    var wordCell = wordTable.Rows[i].Cells[j];
                    // Inversion mirrors the RGB channels and keeps the alpha, so a background of
                    // (128, 0, 0, 255) becomes (128, 255, 255, 0).
                    wordCell.CellFormat.BackColor = invertColor ?
                        Color.FromArgb(cell.Background.A, 255 - cell.Background.R, 255 - cell.Background.G, 255 - cell.Background.B) :
                        Color.FromArgb(cell.Background.A, cell.Background.R, cell.Background.G, cell.Background.B);
                    SetCellAlignment(cell, wordCell);
                    SetCellBorderStyle(wordCell.CellFormat.Borders.Left, cell.Borders.Left, invertColor);
                    SetCellBorderStyle(wordCell.CellFormat.Borders.Top, cell.Borders.Top, invertColor);
                    SetCellBorderStyle(wordCell.CellFormat.Borders.Right, cell.Borders.Right, invertColor);
                    SetCellBorderStyle(wordCell.CellFormat.Borders.Bottom, cell.Borders.Bottom, invertColor);
                }
            }
        }

        /// <summary>
        /// A side with no style or zero thickness is skipped, so it keeps whatever the Word cell
        /// already had, which is no border given the table-level setting in Generate.
        /// </summary>
        private static void SetCellBorderStyle(Border border, RTBorder rtBorder, bool invertColor)
        {
            if (rtBorder.BorderStyle == RTBorderStyle.None || rtBorder.Thickness.Equals(0))
            {
                return;
            }

            border.LineWidth = rtBorder.Thickness;
            // This three-argument FromArgb gives a fully opaque colour, so any alpha in the
            // template border colour is dropped.
            border.Color = invertColor ? Color.FromArgb(255 - rtBorder.Color.R, 255 - rtBorder.Color.G, 255 - rtBorder.Color.B) :
                Color.FromArgb(rtBorder.Color.R, rtBorder.Color.G, rtBorder.Color.B);
            SetBorderType(border, rtBorder.BorderStyle);
        }

        private static void SetCellAlignment(ICell cell, WTableCell wordTableCell)
        {
            // Any other vertical layout leaves the cell's existing alignment in place.
            switch (cell.VerticalAlignment)
            {
                case VerticalLayout.Middle:
                    wordTableCell.CellFormat.VerticalAlignment = VerticalAlignment.Middle;
                    break;
                case VerticalLayout.Top:
                    wordTableCell.CellFormat.VerticalAlignment = VerticalAlignment.Top;
                    break;
                case VerticalLayout.Bottom:
                    wordTableCell.CellFormat.VerticalAlignment = VerticalAlignment.Bottom;
                    break;
            }
        }

        private static void SetBorderType(Border border, RTBorderStyle rtBorderStyle)
        {
            // Alias pairs such as Dot and Dotted, DotDash and DashDot, or Dash and Dashed map to
            // one Word style; a value not listed here leaves the border type unchanged.
            switch (rtBorderStyle)
            {
                case RTBorderStyle.SingleLine:
                    border.BorderType = BorderStyle.Single;
                    break;
                case RTBorderStyle.SingleDashLine:
                    border.BorderType = BorderStyle.DashSmallGap;
                    break;
                case RTBorderStyle.DoubleLine:
                    border.BorderType = BorderStyle.Double;
                    break;
                case RTBorderStyle.Dot:
                case RTBorderStyle.Dotted:
                    border.BorderType = BorderStyle.Dot;
                    break;
                case RTBorderStyle.DotDash:
                case RTBorderStyle.DashDot:
                    border.BorderType = BorderStyle.DotDash;
                    break;
                case RTBorderStyle.DashDotDot:
                    border.BorderType = BorderStyle.DotDotDash;
                    break;
                case RTBorderStyle.Dash:
                case RTBorderStyle.Dashed:
                    border.BorderType = BorderStyle.DashLargeGap;
                    break;
                case RTBorderStyle.None:
                    border.BorderType = BorderStyle.None;
                    break;
            }
        }
    }
}

/*
 * Builds .xls workbooks through NPOI. Callers fill ExcelRow objects with typed cells and pass a
 * list of rows to ExcelBuilder.CreateSheet. CreateSheet creates one sheet row per list entry and
 * lets each cell write its own value, style and merged region. Styles, fonts and data formats come
 * from the builder's own workbook through its Create methods. Save then writes every sheet created
 * so far to one file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace miviVel.Video.Management.Utilities
{
    /// <summary>
    /// Ordered cells of one sheet row. A cell's list position becomes its zero-based column index
    /// in CreateSheet, so Insert shifts every later cell one column right.
    /// </summary>
    public class ExcelRow : IExcelRow
    {
        /// <summary>
        /// When null, CreateSheet leaves the sheet row's height unchanged.
        /// </summary>
        public short? Height { get; set; }
        public List<ExcelCell> Cells { get; }
        public int CellCount => this.Cells.Count;

        public ExcelRow()
        {
            this.Cells = new List<ExcelCell>();
        }

        public void Add(ExcelCell cell)
        {
            this.Cells.Add(cell);
        }

        public void Insert(int index, ExcelCell cell)
        {
            this.Cells.Insert(index, cell);
        }

        /// <summary>
        /// Appends qty cells holding an empty string, moving the next added cell qty columns to the
        /// right. Zero or negative qty adds nothing. CreateSheet still gives these cells
        /// DefaultStyle.
        /// </summary>
        public void AddEmptyCell(int qty)
        {
            for (var i = 0; i < qty; i++)
            {
                this.Cells.Add(new StringCell(string.Empty));
            }
        }
    }

    /// <summary>
    /// Subclasses write their value and then call this base PutInExcel, which applies the style and
    /// any merge.
    /// </summary>
    public abstract class ExcelCell
    {
        protected ICellStyle _style;
        protected int _rowSpan;
        protected int _colSpan;
        public ICellStyle Style
        {
            get
            {
                return this._style;
            }
            set
            {
                this._style = value;
            }
        }

        public int RowSpan
        {
            get
            {
                return this._rowSpan;
            }
            set
            {
                this._rowSpan = value;
            }
        }

        public int ColSpan
        {
            get
            {
                return this._colSpan;
            }
            set
            {
                this._colSpan = value;
            }
        }

        public ExcelCell(ICellStyle style, int rowSpan, int colSpan)
        {
            this._rowSpan = rowSpan;
            this._colSpan = colSpan;
            this._style = style;
        }

        /// <summary>
        /// A null style leaves the cell's current style. Spans below 1 count as 1, so a region is
        /// merged only when a span exceeds 1. For example, a cell at row 2, column 3 with RowSpan 2
        /// and ColSpan 3 merges rows 2–3 and columns 3–5.
        /// </summary>
        public virtual void PutInExcel(ICell cell)
        {
            if (this._style != null)
            {
                cell.CellStyle = this._style;
            }
            if (this._rowSpan > 1 || this._colSpan > 1)
            {
                int rowCount = this._rowSpan < 1 ? 1 : this._rowSpan;
                int colCount = this._colSpan < 1 ? 1 : this._colSpan;
                cell.Sheet.AddMergedRegion(new CellRangeAddress(cell.RowIndex, cell.RowIndex + rowCount - 1, cell.ColumnIndex, cell.ColumnIndex + colCount - 1));
            }
        }
    }

    public class StringCell : ExcelCell
    {
        private string _value;

        public StringCell(string value, ICellStyle style = null, int rowSpan = 1, int colSpan = 1) : base(style, rowSpan, colSpan)
        {
            this._value = value;
        }

        public override void PutInExcel(ICell cell)
        {
            cell.SetCellValue(this._value);
            base.PutInExcel(cell);
        }
    }

    public class BoolCell : ExcelCell
    {
        private bool _value;

        public BoolCell(bool value, ICellStyle style = null, int rowSpan = 1, int colSpan = 1) : base(style, rowSpan, colSpan)
        {
            this._value = value;
        }

        public override void PutInExcel(ICell cell)
        {
            cell.SetCellValue(this._value);
            base.PutInExcel(cell);
        }
    }

    /// <summary>
    /// SetCellValue(DateTime) stores the date as a number. The cell shows a date only if its style
    /// carries a date format, which can be built with ExcelBuilder.CreateDataFormat.
    /// </summary>
    public class DateCell : ExcelCell
    {
        private DateTime _value;

        public DateCell(DateTime value, ICellStyle style = null, int rowSpan = 1, int colSpan = 1) : base(style, rowSpan, colSpan)
        {
            this._value = value;
        }

        public override void PutInExcel(ICell cell)
        {
            cell.SetCellValue(this._value);
            base.PutInExcel(cell);
        }
    }

    public class DoubleCell : ExcelCell
    {
        private double _value;

        public DoubleCell (double value, ICellStyle style = null, int rowSpan = 1, int colSpan = 1) : base(style, rowSpan, colSpan)
        {
            this._value = value;
        }

        public override void PutInExcel(ICell cell)
        {
            cell.SetCellValue(this._value);
            base.PutInExcel(cell);
        }
    }

    /// <summary>
    /// Wraps one HSSF workbook. Sheets build up across CreateSheet calls until Save writes them
    /// all.
    /// </summary>
    public class ExcelBuilder
    {
        protected IWorkbook _workbook;

        /// <summary>
        /// CreateSheet gives this to every non-null cell whose Style is null. Build it with
        /// CreateCellStyle so it belongs to this workbook.
        /// </summary>
        public ICellStyle DefaultStyle { get; set; }

        public ExcelBuilder()
        {
            this._workbook = new HSSFWorkbook();
        }

        public ICellStyle CreateCellStyle()
        {
            return this._workbook.CreateCellStyle();
        }

        public IDataFormat CreateDataFormat()
        {
            return this._workbook.CreateDataFormat();
        }

        public IFont CreateFont()
        {
            return this._workbook.CreateFont();
        }

        public ISheet CreateSheet(List<IExcelRow> data, string sheetName = null, List<double?> colWidths = null)
        {
            ISheet sheet;
            // A null or blank name becomes Sheet{n+1}, where n is the current sheet count. If that
            // name exists, suffixes (1), (2)… are tried. For example, with sheets "Sheet2" and
            // "Sheet3" present, n=2 gives "Sheet3", which is taken, so the result is "Sheet3(1)".
            // A supplied name is used as given.
            if (string.IsNullOrWhiteSpace(sheetName))
            {
                sheetName = string.Format("Sheet{0}", this._workbook.NumberOfSheets + 1);
                int count = 1;
                while (this._workbook.GetSheet(sheetName) != null)
                {
                    sheetName = string.Format("Sheet{0}({1})", this._workbook.NumberOfSheets + 1, count++);
                }
            }
            sheet = this._workbook.CreateSheet(sheetName);
            // data must not be null. Entry i becomes sheet row i, and an entry with null or empty
            // Cells yields an empty row.
            for (int i = 0; i < data.Count; i++)
            {
                IRow row = sheet.CreateRow(i);
                IExcelRow excelRow = data[i];
                if (excelRow.Height.HasValue)
                {
                    row.Height = excelRow.Height.Value;
                }
                if (data[i].Cells != null && data[i].Cells.Count > 0)
                {
                    for (int j = 0; j < data[i].Cells.Count; j++)
                    {
                        var excelCell = data[i].Cells[j];
                        // Null entries create no cell but still take up their column index, so
                        // later cells stay in their columns.
                        if (excelCell != null)
                        {
                            ICell cell = row.CreateCell(j);
                            if (excelCell.Style == null)
                            {
                                // This writes DefaultStyle back into the caller's ExcelCell, so
                                // the cell keeps that style if it is reused.
                                excelCell.Style = this.DefaultStyle;
                            }
                            excelCell.PutInExcel(cell);
                        }
                    }
                }
            }
            if (colWidths != null)
            {
                for (int i = 0; i < colWidths.Count; i++)
                {
                    double? val = colWidths[i];
                    if (val != null)
                    {
                        // Widths are given in characters. A positive w is set as (w+1)*256 units,
                        // so 10 becomes 2816. Zero or negative falls back to DefaultColumnWidth+1.
                        // A null entry auto-sizes the column from the content already written,
                        // which is why widths are set after all rows.
                        val = (val > 0 ? val : sheet.DefaultColumnWidth) + 1;
                        sheet.SetColumnWidth(i, Convert.ToInt32(((double)val * 256)));
                    }
                    else
                    {
                        sheet.AutoSizeColumn(i);
                    }
                }
            }
            return sheet;
        }

        /// <summary>
        /// Serializes the whole workbook into memory first, then creates or truncates fileName and
        /// writes the bytes to it.
        /// </summary>
        public void Save(string fileName)
        {
            MemoryStream ms = new MemoryStream();
            this._workbook.Write(ms);

            var bytes = ms.ToArray();

            using (var fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                fs.Write(bytes, 0, bytes.Length);
                fs.Flush();
            }
        }
    }
}

/*
 * Spreadsheet row contract: an optional height, its cell list, and ways to append cells, pad with
 * empty cells or insert them.
 */
using System.Collections.Generic;

namespace miviVel.Video.Management.Utilities
{
    public interface IExcelRow
    {
        short? Height { get; set; }
        List<ExcelCell> Cells { get; }
        int CellCount { get; }
        void Add(ExcelCell cell);
        void AddEmptyCell(int qty);
        void Insert(int index, ExcelCell cell);
    }
}

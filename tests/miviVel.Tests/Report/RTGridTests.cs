/*
 * Checks that RTGrid's split, merge, insert and delete keep the grid covered with no gaps. Each
 * step's result is compared as a layout string of every cell's row, column and spans.
 */
using System.Linq;
using Alsaren.miviVel.Report.Models;
using Xunit;

namespace miviVel.Tests.Report
{
    public class RTGridTests
    {
        private static string Layout(RTGrid grid)
        {
            // Each cell reads as row and column, then RowSpan x ColumnSpan: 10:1x3 is row 1,
            // column 0, one row high and three columns wide.
            return string.Join(" ", grid.Cells.Keys.OrderBy(k => k.Row).ThenBy(k => k.Column)
                .Select(k => $"{k.Row}{k.Column}:{k.RowSpan}x{k.ColumnSpan}"));
        }

        [Fact]
        public void SplitMergeInsertAndDeleteKeepTheGridCovered()
        {
            var grid = new RTTable();
            grid.SetCells(2, 2);
            grid.ColumnDefinitions[0].Width = 90;

            // Splitting cell 00 into three shares its width of 90 as 30 each, and the row-1 cell
            // widens to span all three.
            grid.SplitCell(grid.Cells.Keys.First(k => k.Row == 0 && k.Column == 0), 0, 2);
            Assert.Equal("00:1x1 01:1x1 02:1x1 03:1x1 10:1x3 13:1x1", Layout(grid));
            Assert.Equal(new double[] { 30, 30, 30, 100 }, grid.ColumnDefinitions.Select(c => c.Width));

            grid.MergeCell(0, 1, 3, 3);
            Assert.Equal("00:1x1 01:1x1 02:1x1 03:2x1 10:1x3", Layout(grid));

            grid.InsertRow(grid.Cells.Keys.First(k => k.Row == 0 && k.Column == 0));
            Assert.Equal("00:1x1 01:1x1 02:1x1 03:3x1 10:1x1 11:1x1 12:1x1 20:1x3", Layout(grid));

            grid.DeleteSelectedColumn(3);
            grid.DeleteSelectedRow(0);
            // Deleting column 3 removes the tall cell, and deleting row 0 moves every remaining
            // cell up one row.
            Assert.Equal("00:1x1 01:1x1 02:1x1 10:1x3", Layout(grid));
            Assert.Equal(2, grid.RowDefinitions.Count);
            Assert.All(grid.Cells.Values, c => Assert.Same(grid, c.Parent));
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using Alsaren.miviVel.Report.Interfaces;

namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// Lookups over the template tree: ancestors, the document, page room, visibility, fetus tag,
    /// and grid cells.
    /// </summary>
    public static class ReportElementExtensions
    {
        /// <summary>
        /// The element's ancestors, nearest first, up to the document.
        /// </summary>
        public static IEnumerable<IReportElement> GetLogicalAncestry(this IReportElement element)
        {
            for (var parent = element.Parent; parent != null; parent = parent.Parent)
            {
                yield return parent;
            }
        }

        /// <summary>
        /// The document the element belongs to, or null when it is not in one.
        /// </summary>
        public static ReportTemplateDocument GetReportTemplateDocument(this IReportElement element)
        {
            return element as ReportTemplateDocument ?? element.GetLogicalAncestry().OfType<ReportTemplateDocument>().FirstOrDefault();
        }

        /// <summary>
        /// Width of the page less its left and right margins.
        /// </summary>
        public static double GetPageClientWidth(this IReportTemplateDocument document)
        {
            return document.PageSize.Width - document.PagePadding.Left - document.PagePadding.Right;
        }

        /// <summary>
        /// Height of the page less its top and bottom margins.
        /// </summary>
        public static double GetPageClientHeight(this IReportTemplateDocument document)
        {
            return document.PageSize.Height - document.PagePadding.Top - document.PagePadding.Bottom;
        }

        /// <summary>
        /// Whether the element shows in the report: an element bound to a tag shows only when the
        /// report has a value for it, built-in table tags and unbound elements always show.
        /// </summary>
        public static bool IsVisibleIn(this IElement element, ReportInfo reportInfo)
        {
            return element.Tag == null || ElementTag.DefaultTableTags.Contains(element.Tag)
                || (reportInfo.ElementValues != null && reportInfo.ElementValues.ContainsKey(element.Tag));
        }

        /// <summary>
        /// Key of the element's measured values in ReportInfo.MeasureElementValues: the name of
        /// the nearest enclosing block bound to a tag that is no built-in tag, or the empty string.
        /// </summary>
        public static string GetFetusTag(this IElement element)
        {
            var block = element.GetLogicalAncestry().OfType<IBlockElement>()
                .FirstOrDefault(b => b.Tag != null && !ElementTag.DefaultTags.Contains(b.Tag));
            return block?.Tag.Name ?? string.Empty;
        }

        /// <summary>
        /// Widest the grid may be: the width of the columns its cell spans when it sits in a
        /// cell, else the page client width.
        /// </summary>
        public static double GetMaxWidth(this RTGrid grid)
        {
            if (grid.Parent is ICell cell && cell.Parent is RTGrid owner)
            {
                var position = owner.Cells.First(x => x.Value == cell).Key;
                return owner.ColumnDefinitions.Skip(position.Column).Take(position.ColumnSpan).Sum(c => c.Width);
            }

            return grid.GetReportTemplateDocument().GetPageClientWidth();
        }

        /// <summary>
        /// The cell covering the row and column, or null.
        /// </summary>
        public static ICell GetCell(this RTGrid grid, int row, int column)
        {
            return grid.Cells.FirstOrDefault(x => x.Key.Row <= row && row < x.Key.Row + x.Key.RowSpan
                && x.Key.Column <= column && column < x.Key.Column + x.Key.ColumnSpan).Value;
        }

        /// <summary>
        /// Deletes a row: cells only in it go, cells spanning it lose a row, cells below move up.
        /// </summary>
        public static void DeleteSelectedRow(this RTGrid grid, int row)
        {
            grid.RemoveLine(true, row);
            grid.RowDefinitions.RemoveAt(row);
        }

        /// <summary>
        /// Deletes a column: cells only in it go, cells spanning it lose a column, cells to its
        /// right move left.
        /// </summary>
        public static void DeleteSelectedColumn(this RTGrid grid, int column)
        {
            grid.RemoveLine(false, column);
            grid.ColumnDefinitions.RemoveAt(column);
        }
    }
}

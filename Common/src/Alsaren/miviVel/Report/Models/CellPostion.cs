using System.Runtime.Serialization;

namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// Where a cell starts in its grid and how many rows and columns it spans.
    /// </summary>
    [DataContract]
    public class CellPostion
    {
        /// <summary>
        /// Row 0, column 0, one by one.
        /// </summary>
        public CellPostion()
        {
            RowSpan = 1;
            ColumnSpan = 1;
        }

        /// <summary>
        /// A cell at a row and column with its spans.
        /// </summary>
        public CellPostion(int row, int column, int rowSpan = 1, int columnSpan = 1)
        {
            Row = row;
            Column = column;
            RowSpan = rowSpan;
            ColumnSpan = columnSpan;
        }

        /// <summary>
        /// First row.
        /// </summary>
        [DataMember]
        public int Row { get; set; }

        /// <summary>
        /// First column.
        /// </summary>
        [DataMember]
        public int Column { get; set; }

        /// <summary>
        /// Rows spanned.
        /// </summary>
        [DataMember]
        public int RowSpan { get; set; }

        /// <summary>
        /// Columns spanned.
        /// </summary>
        [DataMember]
        public int ColumnSpan { get; set; }
    }
}

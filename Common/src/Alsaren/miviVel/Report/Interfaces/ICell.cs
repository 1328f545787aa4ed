using Alsaren.miviVel.Report.Models;

namespace Alsaren.miviVel.Report.Interfaces
{
    /// <summary>
    /// A cell of a table or grid: a body of blocks with a background, borders and alignment.
    /// </summary>
    public interface ICell : IReportTemplateBody, IElement
    {
        /// <summary>
        /// Background colour.
        /// </summary>
        RTColor Background { get; set; }

        /// <summary>
        /// The four borders.
        /// </summary>
        RTBorders Borders { get; set; }

        /// <summary>
        /// How the height of the cell's rows is taken.
        /// </summary>
        WidthTypeEnum HeightType { get; set; }

        /// <summary>
        /// How the width of the cell's columns is taken.
        /// </summary>
        WidthTypeEnum WidthType { get; set; }
    }
}

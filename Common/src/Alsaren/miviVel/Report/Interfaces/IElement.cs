using Alsaren.miviVel.Report.Models;

namespace Alsaren.miviVel.Report.Interfaces
{
    /// <summary>
    /// An element of a template that can be bound to data and placed in its parent.
    /// </summary>
    public interface IElement : IReportElement
    {
        /// <summary>
        /// The data tag whose value the element shows, or null.
        /// </summary>
        ElementTag Tag { get; set; }

        /// <summary>
        /// The measurement whose value the element shows, or null.
        /// </summary>
        MeasureTag MeasureTag { get; set; }

        /// <summary>
        /// Horizontal placement in the parent.
        /// </summary>
        HorizontalLayout HorizontalAlignment { get; set; }

        /// <summary>
        /// Vertical placement in the parent.
        /// </summary>
        VerticalLayout VerticalAlignment { get; set; }

        /// <summary>
        /// Position of the element in its parent's list.
        /// </summary>
        int Index { get; }

        /// <summary>
        /// Deep copy of the element and what it holds, with the same parent.
        /// </summary>
        IElement Clone();

        /// <summary>
        /// Tells the views showing the element that the given element's properties changed.
        /// </summary>
        void UpdateElementProperty(IElement element);
    }
}

using Alsaren.miviVel.Report.Interfaces;

namespace Alsaren.miviVel.ReportTemplate.ViewModel.Managers
{
    /// <summary>
    /// One element of an undo/redo step and the index it had in its parent (-1 for the document).
    /// </summary>
    public class UndoRedoElement
    {
        /// <summary>
        /// Records the element and its index; the part of the document it sits in (header, body or
        /// footer) is noted now, so an element removed later can be put back in the same part.
        /// </summary>
        public UndoRedoElement(IReportElement element, int index)
        {
            Element = element;
            Index = index;
            Region = ReportElementContainer.GetRegion(element);
        }

        /// <summary>
        /// The element, or a snapshot of it.
        /// </summary>
        public IReportElement Element { get; }

        /// <summary>
        /// Its index in its parent.
        /// </summary>
        public int Index { get; }

        /// <summary>
        /// The part of the document holding it when recorded.
        /// </summary>
        public DocumentRegion Region { get; }
    }
}

using System.Collections.Generic;
using Alsaren.miviVel.Report.Interfaces;
using Alsaren.miviVel.ReportTemplate.ViewModel.Enums;

namespace Alsaren.miviVel.ReportTemplate.ViewModel.Managers
{
    /// <summary>
    /// One undoable step: the elements before (OriginalValue) and after (NewValue). No original
    /// value means elements were inserted; no new value means they were removed; both mean
    /// RefrenceElement was changed, and the values hold snapshots of it.
    /// </summary>
    public class UndoRedoOperation
    {
        /// <summary>
        /// An empty step; the values are set afterwards.
        /// </summary>
        public UndoRedoOperation()
        {
        }

        /// <summary>
        /// A step with both values.
        /// </summary>
        public UndoRedoOperation(List<UndoRedoElement> originalValue, List<UndoRedoElement> newValue)
        {
            OriginalValue = originalValue;
            NewValue = newValue;
        }

        /// <summary>
        /// The elements before the step.
        /// </summary>
        public List<UndoRedoElement> OriginalValue { get; set; }

        /// <summary>
        /// The elements after the step.
        /// </summary>
        public List<UndoRedoElement> NewValue { get; set; }

        /// <summary>
        /// The live element a change step replaces when undone or redone.
        /// </summary>
        public IReportElement RefrenceElement { get; set; }

        /// <summary>
        /// Whether the view model that made the change already shows it (no rebuild needed).
        /// </summary>
        public bool IsShown { get; set; }

        /// <summary>
        /// Whether the step was made in the header (true), the footer (false) or the body (null).
        /// </summary>
        public bool? IsHeaderEdit { get; set; }

        /// <summary>
        /// What the step did.
        /// </summary>
        public OperationType OperationType => OriginalValue == null ? OperationType.Add
            : NewValue == null ? OperationType.Delete : OperationType.Update;
    }
}

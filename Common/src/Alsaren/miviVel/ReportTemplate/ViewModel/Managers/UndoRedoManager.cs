using System;
using System.Collections.Generic;
using Alsaren.miviVel.Report.Interfaces;
using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.Enums;

namespace Alsaren.miviVel.ReportTemplate.ViewModel.Managers
{
    /// <summary>
    /// The designer's undo and redo stacks, shared by every view model of the process.
    /// </summary>
    public class UndoRedoManager
    {
        private readonly Stack<UndoRedoOperation> _undoStack = new Stack<UndoRedoOperation>();
        private readonly Stack<UndoRedoOperation> _redoStack = new Stack<UndoRedoOperation>();

        /// <summary>
        /// The one instance.
        /// </summary>
        public static UndoRedoManager Instance { get; } = new UndoRedoManager();

        /// <summary>
        /// While false, AddUndoStack ignores steps (a caller recording one step for many changes
        /// turns it off meanwhile).
        /// </summary>
        public bool CanAddUndoRedo { get; set; } = true;

        /// <summary>
        /// Raised after a step is recorded, with that step.
        /// </summary>
        public event EventHandler<UndoRedoOperation> StackChanged;

        /// <summary>
        /// Raised after a step is undone or redone, with that step.
        /// </summary>
        public event EventHandler<UndoRedoOperation> UndoRedoApplied;

        /// <summary>
        /// Records a step; a new step clears what could be redone.
        /// </summary>
        public void AddUndoStack(UndoRedoOperation operation)
        {
            if (!CanAddUndoRedo || operation == null)
            {
                return;
            }
            _undoStack.Push(operation);
            _redoStack.Clear();
            StackChanged?.Invoke(this, operation);
        }

        /// <summary>
        /// Undoes the last step and returns it, or null when there is none.
        /// </summary>
        public UndoRedoOperation Undo()
        {
            return Move(_undoStack, _redoStack, true);
        }

        /// <summary>
        /// Redoes the last undone step and returns it, or null when there is none.
        /// </summary>
        public UndoRedoOperation Redo()
        {
            return Move(_redoStack, _undoStack, false);
        }

        /// <summary>
        /// Drops the last recorded step without undoing it (an edit the view took back).
        /// </summary>
        public void RemoveLastUndo()
        {
            if (_undoStack.Count > 0)
            {
                _undoStack.Pop();
            }
        }

        /// <summary>
        /// Forgets every step (a new template is opened).
        /// </summary>
        public void Clear()
        {
            _undoStack.Clear();
            _redoStack.Clear();
        }

        private UndoRedoOperation Move(Stack<UndoRedoOperation> from, Stack<UndoRedoOperation> to, bool undo)
        {
            if (from.Count == 0)
            {
                return null;
            }
            var operation = from.Pop();
            var source = undo ? operation.NewValue : operation.OriginalValue;
            var target = undo ? operation.OriginalValue : operation.NewValue;
            switch (operation.OperationType)
            {
                case OperationType.Update:
                    operation.RefrenceElement = Restore(operation.RefrenceElement, target[0]);
                    break;
                default:
                    if (target == null)
                    {
                        // Removed in reverse order so the recorded indexes stay valid.
                        for (var i = source.Count - 1; i >= 0; i--)
                        {
                            ReportElementContainer.Remove((IElement)source[i].Element);
                        }
                    }
                    else
                    {
                        foreach (var item in target)
                        {
                            ReportElementContainer.Insert((IElement)item.Element, item.Index, item.Region);
                        }
                    }
                    break;
            }
            to.Push(operation);
            UndoRedoApplied?.Invoke(this, operation);
            return operation;
        }

        /// <summary>
        /// Gives the live element the snapshot's state and returns it; the document takes copies
        /// of the snapshot's page settings. The element keeps its identity, so other steps that
        /// refer to it stay valid.
        /// </summary>
        private static IReportElement Restore(IReportElement live, UndoRedoElement snapshot)
        {
            if (live is ReportTemplateDocument document)
            {
                var settings = (ReportTemplateDocument)snapshot.Element;
                document.PageSize = ReportTemplateJsonSerializer.Copy(settings.PageSize);
                document.PagePadding = ReportTemplateJsonSerializer.Copy(settings.PagePadding);
                document.HeaderHeight = settings.HeaderHeight;
                document.FooterHeight = settings.FooterHeight;
                document.HeaderDistance = settings.HeaderDistance;
                document.FooterDistance = settings.FooterDistance;
                document.RaisePageSizeChanged();
                document.RaiseHeightChanged();
                return document;
            }
            ReportElementContainer.CopyState(((IElement)snapshot.Element).Clone(), (IElement)live);
            return live;
        }
    }
}

/*
 * Event data for IDicomUndoManager.UndoChanged, carrying one get-only IUndoItem.
 */
using System;

namespace DicomDisplayPlugin.Common.Interfaces
{
    public class UndoEventArgs:EventArgs
    {
        public IUndoItem UndoItem { get; }
        public UndoEventArgs(IUndoItem undoItem)
        {
            UndoItem = undoItem;
        }
    }
}

/*
 * One undo entry: a feature plus its add, remove or update status.
 */
using DicomDisplayPlugin.Managers.DicomMeasure;

namespace DicomDisplayPlugin.Common.Interfaces
{
    public interface IUndoItem 
    {
        UndoItemStatus Status { get; }
        IDicomItemFeature Item { get; }

    }
}

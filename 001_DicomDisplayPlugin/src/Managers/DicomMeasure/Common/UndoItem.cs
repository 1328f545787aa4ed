/*
 * Immutable pairing of an undo status with the measurement feature it applies to; the constructor
 * fixes both values.
 */
using DicomDisplayPlugin.Common.Interfaces;
using DicomDisplayPlugin.Managers.DicomMeasure.Measure.Features;

namespace DicomDisplayPlugin.Managers.DicomMeasure.Common
{
    public class UndoItem : IUndoItem
    {
        public UndoItemStatus Status { get; }
        public IDicomItemFeature Item { get; }

        public UndoItem(UndoItemStatus status, IDicomItemFeature item)
        {
            Status = status; Item = item;
        }
    }
}

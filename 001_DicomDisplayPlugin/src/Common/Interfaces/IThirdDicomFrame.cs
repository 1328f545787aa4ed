/*
 * Lets a frame's index and FrameType role be assigned after creation.
 */
namespace DicomDisplayPlugin.Common.Interfaces
{
    public interface IThirdDicomFrame
    {
        void SetFrameIndex(int index);
        void SetFrameType(FrameType frameType);
    }
}
